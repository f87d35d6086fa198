CREATE SCHEMA IF NOT EXISTS "Users";
CREATE TABLE "Users"."Users" (
    "Id" varchar(128) NOT NULL,
    "StateValidFrom" timestamp NOT NULL,
    "Domain" text,
    "Name" text,
    "Type" int4 NOT NULL,
    "Version" int4 NOT NULL,
    PRIMARY KEY ("Id")
);
CREATE TABLE "Users"."UserHistories" (
    "Id" varchar(128) NOT NULL,
    "Domain" text,
    "Name" text,
    "StateValidFrom" timestamp NOT NULL,
    "StateValidUntil" timestamp NOT NULL,
    "Type" int4 NOT NULL,
    "UpdatedByUserId" varchar(128),
    "UserID" text,
    "Version" int4 NOT NULL,
    PRIMARY KEY ("Id")
);
CREATE INDEX "UserHistories_IX_UpdatedByUserId" ON "Users"."UserHistories" ("UpdatedByUserId");
ALTER TABLE "Users"."UserHistories" ADD CONSTRAINT "UserHistory_UpdatedByUser" FOREIGN KEY ("UpdatedByUserId") REFERENCES "Users"."Users" ("Id");

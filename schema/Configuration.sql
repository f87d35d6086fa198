CREATE SCHEMA IF NOT EXISTS "Configuration";
CREATE TABLE "Configuration"."Properties" (
    "Id" uuid DEFAULT gen_random_uuid() NOT NULL,
    "Realm" text,
    "Name" text,
    "Value" text,
    "Updated" timestamp NOT NULL,
    "CreatedDate" timestamp NOT NULL,
    "CreatedBy" text,
    "UpdatedDate" timestamp,
    "UpdatedBy" text,
    "UpdateCount" int4,
    PRIMARY KEY ("Id")
);

CREATE SCHEMA IF NOT EXISTS "CaseReport";
CREATE TABLE "CaseReport"."CaseReportItems" (
    "CaseReportId" varchar(128) NOT NULL,
    "CaseReportVersion" int4 NOT NULL,
    "Order" int4 NOT NULL,
    "ItemType" int4 NOT NULL,
    "ItemValue" text,
    "Version" int4,
    PRIMARY KEY ("CaseReportId", "CaseReportVersion", "Order")
);
CREATE INDEX "CaseReportItems_IX_CaseReportId_CaseReportVersion" ON "CaseReport"."CaseReportItems" ("CaseReportId", "CaseReportVersion");
CREATE TABLE "CaseReport"."CaseReports" (
    "Id" varchar(128) NOT NULL,
    "Version" int4 NOT NULL,
    "State" int4 NOT NULL,
    "Tag" text,
    "Time" text,
    "CreatedDate" timestamp NOT NULL,
    "CreatedBy" text,
    "UpdatedDate" timestamp,
    "UpdatedBy" text,
    "UpdateCount" int4,
    PRIMARY KEY ("Id", "Version")
);
CREATE INDEX "CaseReports_IX_Id" ON "CaseReport"."CaseReports" ("Id");
ALTER TABLE "CaseReport"."CaseReportItems" ADD CONSTRAINT "CaseReportItem_CaseReport" FOREIGN KEY ("CaseReportId", "CaseReportVersion") REFERENCES "CaseReport"."CaseReports" ("Id", "Version") ON DELETE CASCADE;

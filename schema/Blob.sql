CREATE SCHEMA IF NOT EXISTS "Blob";
CREATE TABLE "Blob"."Blobs" (
    "Path" varchar(450) NOT NULL,
    "Blob" bytea NOT NULL,
    "Compressed" boolean NOT NULL,
    "Size" int4 NOT NULL,
    PRIMARY KEY ("Path")
);

-- The blob store's schema; DatabaseInitialiser runs this only when the schema Blob is absent.
CREATE SCHEMA [Blob]

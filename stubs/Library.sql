-- The library's tables (Library.db): the items of the library, ItemTypeId 1 being a folder, and their tags.
CREATE TABLE IF NOT EXISTS Items (
    ItemId INTEGER PRIMARY KEY,
    ParentId INTEGER NULL REFERENCES Items (ItemId),
    ItemTypeId INTEGER NOT NULL,
    Name TEXT NOT NULL,
    ContentType TEXT NULL,
    ContentHref TEXT NULL
);

CREATE TABLE IF NOT EXISTS ItemTags (
    ItemId INTEGER NOT NULL REFERENCES Items (ItemId),
    Tag TEXT NOT NULL
);

-- Schema of the Brando database that Gears reads and writes (Brando.UpdateNamedSnipes,
-- ProjectPublishModel). Load it into an empty database, e.g.:
--   mariadb -e "CREATE DATABASE brando"
--   mariadb brando < brando.sql

-- Channels that play the snipes; a publish flags every channel to reload its graphics.
CREATE TABLE channel (
    id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY,
    name VARCHAR(255) NOT NULL,
    deleted TINYINT(1) NOT NULL DEFAULT 0,
    graphicsNeedUpdating TINYINT(1) NOT NULL DEFAULT 0
);

-- One row per published graphic (scene = graphic name).
CREATE TABLE snipe (
    id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY,
    scene VARCHAR(255) NOT NULL UNIQUE,
    available TINYINT(1) NOT NULL DEFAULT 0,
    nextTags TINYINT(1) NOT NULL DEFAULT 0,
    gearsTimestamp DATETIME NULL,
    thumbnail MEDIUMBLOB NULL,
    tagCount INT NOT NULL DEFAULT 0
);

-- The live fields ("^name" objects) of a snipe; removed with their snipe.
CREATE TABLE snipe_tag (
    id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY,
    resourceID INT UNSIGNED NOT NULL,
    `key` VARCHAR(255) NOT NULL,
    `type` ENUM('text', 'logo') NOT NULL,
    UNIQUE (resourceID, `key`),
    FOREIGN KEY (resourceID) REFERENCES snipe (id) ON DELETE CASCADE
);

-- Named uses of a snipe; Gears deletes them before their snipe.
CREATE TABLE snipe_named (
    snipeID INT UNSIGNED NOT NULL,
    FOREIGN KEY (snipeID) REFERENCES snipe (id)
);

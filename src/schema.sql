-- The uploader's database, its two tables and the login that App.config names.
-- Load it as MariaDB's root: mysql < src/schema.sql
CREATE DATABASE IF NOT EXISTS handhistory;
USE handhistory;
CREATE TABLE IF NOT EXISTS handhistory (filename VARCHAR(255) PRIMARY KEY, content LONGTEXT NOT NULL);
CREATE TABLE IF NOT EXISTS streamdelay (id TINYINT PRIMARY KEY, seconds INT NOT NULL);
CREATE USER IF NOT EXISTS 'uploader'@'localhost' IDENTIFIED BY 'uploader';
GRANT SELECT, INSERT, UPDATE, DELETE ON handhistory.* TO 'uploader'@'localhost';

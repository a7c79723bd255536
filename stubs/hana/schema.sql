-- Stand-in for the SAP HANA databases: the configured SAP database (schema sapcommon: users, their companies
-- and passwords) and three company databases, as PostgreSQL schemas with demo data. Reloaded from scratch by
-- stubs/start.sh. Unquoted HANA names are upper case and PostgreSQL folds them to lower case, so the tables
-- that the program names unquoted are created lower case; quoted names are kept as quoted.
\set ON_ERROR_STOP on
SET client_min_messages = warning;
DROP SCHEMA IF EXISTS sapcommon, "COMPANY_A", "COMPANY_B", "COMPANY_C" CASCADE;

CREATE SCHEMA sapcommon;
CREATE TABLE sapcommon.ohem ("empID" integer PRIMARY KEY, "Code" varchar(50), "firstName" varchar(50),
    "lastName" varchar(50), "Active" char(1));
CREATE TABLE sapcommon.hem6 ("empID" integer, "roleID" integer, "U_Password" varchar(100));
-- "name" is the company's schema, "U_Password" the company's Service Layer password.
CREATE TABLE sapcommon.ohty ("typeID" integer PRIMARY KEY, "name" varchar(100), "U_Password" varchar(100));

INSERT INTO sapcommon.ohem VALUES
    (1, 'BOOK', 'Bella', 'Keeper', 'Y'),
    (2, 'APPR1', 'Adam', 'First', 'Y'),
    (3, 'APPR2', 'Alice', 'Second', 'Y'),
    (4, 'GONE', 'Gary', 'Former', 'N');
INSERT INTO sapcommon.hem6 VALUES
    (1, 1, 'book123'), (1, 2, 'book123'),
    (2, 1, 'appr123'), (2, 2, 'appr123'),
    (3, 1, 'appr123'),
    (4, 1, 'gone123');
-- COMPANY_C's stored password is outdated: its Service Layer refuses it.
INSERT INTO sapcommon.ohty VALUES
    (1, 'COMPANY_A', 'slpassA'),
    (2, 'COMPANY_B', 'slpassB'),
    (3, 'COMPANY_C', 'outdated');

\set co COMPANY_A
\set company 'Company A Pty Ltd'
\set slpass 'slpassA'
\ir company.sql
\set co COMPANY_B
\set company 'Company B Ltd'
\set slpass 'slpassB'
\ir company.sql
\set co COMPANY_C
\set company 'Company C GmbH'
\set slpass 'changed'
\ir company.sql

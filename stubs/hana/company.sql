-- One stand-in HANA company database (schema :co) with its demo data; included by schema.sql.
CREATE SCHEMA :"co";
SET search_path = :"co";

-- U_WScanUT: 'B' bookkeeper, 'A' approver.
CREATE TABLE ohem ("empID" integer PRIMARY KEY, "Code" varchar(50), "U_WScanUT" char(1));
CREATE TABLE oadm ("CompnyName" varchar(100));
CREATE TABLE oact ("AcctCode" varchar(15) PRIMARY KEY, "AcctName" varchar(100));
CREATE TABLE ocrd ("CardCode" varchar(15) PRIMARY KEY, "CardName" varchar(100), "CardType" char(1),
    "CntctPrsn" varchar(90), "SlpCode" integer, "GroupNum" integer, "ECVatGroup" varchar(8));
CREATE TABLE ocpr ("CntctCode" integer PRIMARY KEY, "CardCode" varchar(15), "Name" varchar(90));
CREATE TABLE ovtg ("Code" varchar(8) PRIMARY KEY, "Name" varchar(100), "Rate" numeric(19, 6), "Category" char(1));
CREATE TABLE ocrn ("CurrCode" varchar(3) PRIMARY KEY, "CurrName" varchar(20));
CREATE TABLE "@WORLDSCAN_APPTEMPL" ("Code" varchar(50) PRIMARY KEY, "U_Creator" varchar(50),
    "U_Department" varchar(50), "U_Appr1" varchar(50), "U_Appr2" varchar(50), "U_Appr3" varchar(50));

-- The invoice drafts (a user-defined object) with their rows and approver rows.
CREATE TABLE "@APINVOICE" ("DocEntry" integer PRIMARY KEY, "DocNum" integer,
    "U_CardCode" varchar(15), "U_CardName" varchar(100), "U_DocDate" timestamp, "U_DueDate" timestamp,
    "U_TaxDate" timestamp, "U_CntctCode" varchar(20), "U_NumAtCard" varchar(100), "U_GroupNum" varchar(20),
    "U_CostCenter" varchar(20), "U_CostCenter2" varchar(20), "U_Department" varchar(50), "U_Comments" varchar(254),
    "U_TotBefDi" numeric(19, 6), "U_DiscSum" numeric(19, 6), "U_Freight" numeric(19, 6),
    "U_VatSum" numeric(19, 6), "U_DocTotal" numeric(19, 6), "U_DocumentID" varchar(100),
    "U_AOrigFName" varchar(254), "U_AFName" varchar(254), "U_Curr" varchar(3), "U_Country" varchar(3),
    "U_Creator" varchar(50), "U_Appr1" varchar(50), "U_Appr2" varchar(50), "U_Appr3" varchar(50),
    "U_IsAppr1" char(1), "U_IsAppr2" char(1), "U_IsAppr3" char(1), "U_SAPDocEn" integer);
CREATE TABLE "@APINVOICE1" ("DocEntry" integer, "LineId" integer, "U_Dscription" varchar(254),
    "U_Account" varchar(15), "U_TaxCode" varchar(8), "U_TaxRate" numeric(19, 6), "U_TaxAmount" numeric(19, 6),
    "U_LineTotal" numeric(19, 6), PRIMARY KEY ("DocEntry", "LineId"));
CREATE TABLE "@APINVOICE2" ("DocEntry" integer, "LineId" integer, "U_Appr" varchar(50), "U_ApprRem" varchar(254),
    "U_ApprStat" char(1), PRIMARY KEY ("DocEntry", "LineId"));

-- Posted purchase invoices.
CREATE TABLE "OPCH" ("DocEntry" integer PRIMARY KEY, "DocNum" integer, "DocType" char(1), "CardCode" varchar(15),
    "CardName" varchar(100), "DocDate" timestamp, "DocDueDate" timestamp, "TaxDate" timestamp,
    "CntctCode" integer, "NumAtCard" varchar(100), "GroupNum" integer, "Comments" varchar(254),
    "DiscSum" numeric(19, 6), "TotalExpns" numeric(19, 6), "VatSum" numeric(19, 6), "DocTotal" numeric(19, 6));
CREATE TABLE "PCH1" ("DocEntry" integer, "LineNum" integer, "Dscription" varchar(254), "AcctCode" varchar(15),
    "VatGroup" varchar(8), "VatSum" numeric(19, 6), "LineTotal" numeric(19, 6), PRIMARY KEY ("DocEntry", "LineNum"));

-- Read by the Service Layer stand-in only: its users, payment terms and profit centers.
CREATE TABLE ousr ("USER_CODE" varchar(25) PRIMARY KEY, "Password" varchar(100));
CREATE TABLE octg ("GroupNum" integer PRIMARY KEY, "PymntGroup" varchar(100));
CREATE TABLE oprc ("PrcCode" varchar(8) PRIMARY KEY, "PrcName" varchar(30), "DimCode" integer);

INSERT INTO ohem VALUES (1, 'BOOK', 'B'), (2, 'APPR1', 'A'), (3, 'APPR2', 'A');
INSERT INTO oadm VALUES (:'company');
INSERT INTO oact VALUES ('600100', 'Office Supplies'), ('600200', 'Consulting Fees'), ('600300', 'Travel');
INSERT INTO ocrd VALUES
    ('S1000', 'Paper World', 'S', 'Mary Paper', 1, 1, 'I10'),
    ('S2000', 'Fast Freight', 'S', NULL, 1, 2, 'I0'),
    ('C1000', 'Good Customer', 'C', 'Carl Client', 1, 1, 'O10');
INSERT INTO ocpr VALUES (1, 'S1000', 'Mary Paper'), (2, 'S1000', 'Peter Paper'), (3, 'C1000', 'Carl Client'),
    (4, 'C1000', 'Mary Paper');
INSERT INTO ovtg VALUES ('I10', 'Input 10%', 10, 'I'), ('I0', 'Input exempt', 0, 'I'), ('O10', 'Output 10%', 10, 'O');
INSERT INTO ocrn VALUES ('AUD', 'Australian Dollar'), ('EUR', 'Euro'), ('USD', 'US Dollar');
INSERT INTO "@WORLDSCAN_APPTEMPL" VALUES ('1', 'BOOK', 'Finance', 'APPR1', 'APPR2', NULL),
    ('2', 'BOOK', 'IT', 'APPR2', NULL, NULL);
INSERT INTO ousr VALUES ('manager', :'slpass');
INSERT INTO octg VALUES (1, 'Net 30'), (2, 'Net 60'), (3, 'Cash on delivery');
INSERT INTO oprc VALUES ('ADM', 'Administration', 1), ('SAL', 'Sales', 1), ('NORTH', 'North region', 2);
RESET search_path;

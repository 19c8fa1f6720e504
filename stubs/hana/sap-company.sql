-- Stand-in for SAP HANA: set-up of a SAP Business One company database (a HANA schema, here a PostgreSQL schema).
-- It creates, in the schema given as psql variable "schema", the SAP tables with only the columns InvoiceOne reads or
-- writes (framework/Nampula.DI.B1 and the raw SQL of the first commit), named as SAP names them ("OINV"."DocEntry").
-- Run once per company schema, after stubs/hana/hana-functions.sql:
--   psql -h 127.0.0.1 -U postgres -d invoiceone -v schema=SBO_TEST -f stubs/hana/sap-company.sql

CREATE SCHEMA IF NOT EXISTS :"schema";
SET search_path TO :"schema";

CREATE TABLE IF NOT EXISTS "ADM1" ("Code" INTEGER, "State" VARCHAR(3));
CREATE TABLE IF NOT EXISTS "ATC1" ("AbsEntry" INTEGER, "Line" INTEGER, "srcPath" VARCHAR(254), "trgtPath" VARCHAR(254), "FileName" VARCHAR(254), "FileExt" VARCHAR(8), "Date" TIMESTAMP, "CopyToTrgt" VARCHAR(1), "FreeText" VARCHAR(254), "Override" VARCHAR(1));
CREATE TABLE IF NOT EXISTS "CINF" ("Version" INTEGER);
CREATE TABLE IF NOT EXISTS "CRD1" ("CardCode" VARCHAR(15), "Address" VARCHAR(50), "AdresType" VARCHAR(1), "AddrType" VARCHAR(100), "Street" VARCHAR(100), "StreetNo" VARCHAR(100), "Block" VARCHAR(100), "Building" VARCHAR(254), "ZipCode" VARCHAR(20), "City" VARCHAR(100), "County" VARCHAR(100), "State" VARCHAR(3), "Country" VARCHAR(3), "Address2" VARCHAR(50));
CREATE TABLE IF NOT EXISTS "CRD7" ("CardCode" VARCHAR(15), "Address" VARCHAR(50), "AddrType" VARCHAR(1), "TaxId0" VARCHAR(32), "TaxId1" VARCHAR(32), "TaxId2" VARCHAR(32), "TaxId3" VARCHAR(32), "TaxId4" VARCHAR(32), "TaxId5" VARCHAR(32));
CREATE TABLE IF NOT EXISTS "CTG1" ("CTGCode" INTEGER, "IntsNo" INTEGER, "InstMonth" INTEGER, "InstDays" INTEGER, "InstPrcnt" NUMERIC(21,6));
CREATE TABLE IF NOT EXISTS "CUFD" ("TableID" VARCHAR(20), "FieldID" INTEGER, "AliasID" VARCHAR(50), "Descr" VARCHAR(100), "EditType" VARCHAR(1));
CREATE TABLE IF NOT EXISTS "HLD1" ("HldCode" VARCHAR(20), "StrDate" TIMESTAMP, "EndDate" TIMESTAMP);
CREATE TABLE IF NOT EXISTS "IBT1" ("ItemCode" VARCHAR(50), "BatchNum" VARCHAR(36), "Quantity" NUMERIC(21,6), "ExpDate" TIMESTAMP, "MnfDate" TIMESTAMP);
CREATE TABLE IF NOT EXISTS "ITL1" ("LogEntry" INTEGER, "ItemCode" VARCHAR(50), "SysNumber" INTEGER, "Quantity" NUMERIC(21,6), "AllocQty" NUMERIC(21,6));
CREATE TABLE IF NOT EXISTS "ITM1" ("ItemCode" VARCHAR(50), "PriceList" INTEGER, "Price" NUMERIC(21,6));
CREATE TABLE IF NOT EXISTS "NNM1" ("Series" INTEGER, "SeriesName" VARCHAR(20), "ObjectCode" VARCHAR(20), "DocSubType" VARCHAR(2));
CREATE TABLE IF NOT EXISTS "NFN1" ("SeqCode" INTEGER, "SeqName" VARCHAR(100), "Model" INTEGER);
CREATE TABLE IF NOT EXISTS "OADM" ("Code" INTEGER, "MltpBrnchs" VARCHAR(1), "SumDec" INTEGER, "PriceDec" INTEGER, "QtyDec" INTEGER, "HldCode" VARCHAR(20), "WeightUnit" SMALLINT);
CREATE TABLE IF NOT EXISTS "OATC" ("AbsEntry" INTEGER);
CREATE TABLE IF NOT EXISTS "OBFI" ("ID" INTEGER, "Code" VARCHAR(10), "Descr" VARCHAR(254));
CREATE TABLE IF NOT EXISTS "OBPL" ("BPLId" INTEGER, "Disabled" VARCHAR(1), "State" VARCHAR(3));
CREATE TABLE IF NOT EXISTS "OBTN" ("ItemCode" VARCHAR(50), "SysNumber" INTEGER, "DistNumber" VARCHAR(36), "ExpDate" TIMESTAMP, "MnfDate" TIMESTAMP);
CREATE TABLE IF NOT EXISTS "OCFP" ("AbsEntry" INTEGER, "Code" VARCHAR(6), "Descrip" VARCHAR(254));
CREATE TABLE IF NOT EXISTS "OCNA" ("AbsId" INTEGER, "Descrip" VARCHAR(254), "CNAECode" VARCHAR(20));
CREATE TABLE IF NOT EXISTS "OCNT" ("AbsId" INTEGER, "Code" VARCHAR(20), "Name" VARCHAR(100), "State" VARCHAR(3), "Country" VARCHAR(3), "IbgeCode" VARCHAR(20));
CREATE TABLE IF NOT EXISTS "OCPR" ("CntctCode" INTEGER, "CardCode" VARCHAR(15), "Name" VARCHAR(50), "E_MailL" VARCHAR(100), "Active" VARCHAR(1));
CREATE TABLE IF NOT EXISTS "OCRD" ("CardCode" VARCHAR(15), "CardName" VARCHAR(100), "UpdateDate" TIMESTAMP, "CardFName" VARCHAR(100), "CardType" VARCHAR(1), "GroupCode" INTEGER, "GroupNum" INTEGER, "PymCode" VARCHAR(15), "SlpCode" INTEGER, "Currency" VARCHAR(3), "Phone1" VARCHAR(20), "Phone2" VARCHAR(20), "E_Mail" VARCHAR(100), "BillToDef" VARCHAR(50), "ShipToDef" VARCHAR(50), "validFor" VARCHAR(1), "validFrom" TIMESTAMP, "validTo" TIMESTAMP, "HldCode" VARCHAR(20), "MainUsage" INTEGER, "ProjectCod" VARCHAR(20), "State2" VARCHAR(3));
CREATE TABLE IF NOT EXISTS "OCRY" ("Code" VARCHAR(3), "Name" VARCHAR(100));
CREATE TABLE IF NOT EXISTS "OCST" ("Code" VARCHAR(3), "Country" VARCHAR(3), "Name" VARCHAR(100));
CREATE TABLE IF NOT EXISTS "OCTG" ("GroupNum" INTEGER, "ExtraMonth" INTEGER, "ExtraDays" INTEGER, "InstNum" INTEGER);
CREATE TABLE IF NOT EXISTS "OEXD" ("ExpnsCode" INTEGER, "ExpnsType" INTEGER);
CREATE TABLE IF NOT EXISTS "OHEM" ("empID" INTEGER, "firstName" VARCHAR(50), "lastName" VARCHAR(50), "salesPrson" INTEGER, "email" VARCHAR(100), "CPF" VARCHAR(20));
CREATE TABLE IF NOT EXISTS "OIBT" ("ItemCode" VARCHAR(50), "BatchNum" VARCHAR(36), "WhsCode" VARCHAR(8), "Quantity" NUMERIC(21,6), "ExpDate" TIMESTAMP, "PrdDate" TIMESTAMP, "Notes" VARCHAR(254));
CREATE TABLE IF NOT EXISTS "OITB" ("ItmsGrpCod" INTEGER, "ItmsGrpNam" VARCHAR(20));
CREATE TABLE IF NOT EXISTS "OITL" ("LogEntry" INTEGER, "ItemCode" VARCHAR(50), "ItemName" VARCHAR(200), "LocCode" VARCHAR(8), "ApplyType" INTEGER, "ApplyEntry" INTEGER, "ApplyLine" INTEGER, "AppDocNum" INTEGER, "DocDate" TIMESTAMP, "AllocateTp" INTEGER, "CardCode" VARCHAR(15), "CardName" VARCHAR(100), "CreateDate" TIMESTAMP, "BaseType" INTEGER, "BaseEntry" INTEGER, "BaseLine" INTEGER, "DocQty" NUMERIC(21,6), "DefinedQty" NUMERIC(21,6), "StockEff" INTEGER);
CREATE TABLE IF NOT EXISTS "OITM" ("ItemCode" VARCHAR(50), "ItemName" VARCHAR(200), "FrgnName" VARCHAR(200), "ItmsGrpCod" INTEGER, "ItemClass" VARCHAR(1), "CodeBars" VARCHAR(254), "SuppCatNum" VARCHAR(50), "ManBtchNum" VARCHAR(1), "ManSerNum" VARCHAR(1), "NCMCode" INTEGER DEFAULT -1, "ProductSrc" INTEGER, "MatType" INTEGER, "FuelCode" INTEGER, "AvgPrice" NUMERIC(21,6), "NumInBuy" NUMERIC(21,6), "NumInSale" NUMERIC(21,6), "BuyUnitMsr" VARCHAR(100), "UgpEntry" INTEGER, "PUoMEntry" INTEGER, "validFor" VARCHAR(1), "MatGrp" INTEGER);
CREATE TABLE IF NOT EXISTS "OMTP" ("AbsEntry" INTEGER, "Descrip" VARCHAR(254));
CREATE TABLE IF NOT EXISTS "ONCM" ("AbsEntry" INTEGER, "NcmCode" VARCHAR(20), "Descrip" VARCHAR(254));
CREATE TABLE IF NOT EXISTS "ONFM" ("AbsEntry" INTEGER, "NfmCode" VARCHAR(10));
CREATE TABLE IF NOT EXISTS "ONFT" ("AbsId" INTEGER);
CREATE TABLE IF NOT EXISTS "OOAT" ("AbsID" INTEGER, "GroupNum" INTEGER, "PayMethod" VARCHAR(15));
CREATE TABLE IF NOT EXISTS "OPSC" ("Code" VARCHAR(20), "GroupCode" INTEGER, "Descr" VARCHAR(254));
CREATE TABLE IF NOT EXISTS "OPYM" ("PayMethCod" VARCHAR(15), "BankTransf" VARCHAR(1), "Type" VARCHAR(1));
CREATE TABLE IF NOT EXISTS "ORCT" ("DocEntry" INTEGER, "DocNum" INTEGER, "CashSum" NUMERIC(21,6), "CheckSum" NUMERIC(21,6), "CreditSum" NUMERIC(21,6), "TrsfrSum" NUMERIC(21,6), "BoeSum" NUMERIC(21,6), "Canceled" VARCHAR(1));
CREATE TABLE IF NOT EXISTS "RCT2" ("DocNum" INTEGER, "InvoiceId" INTEGER, "DocEntry" INTEGER, "InvType" INTEGER, "SumApplied" NUMERIC(21,6));
CREATE TABLE IF NOT EXISTS "RCT3" ("DocNum" INTEGER, "LineID" INTEGER, "CreditCard" INTEGER, "CreditSum" NUMERIC(21,6), "VoucherNum" VARCHAR(20));
CREATE TABLE IF NOT EXISTS "OVPM" ("DocEntry" INTEGER, "DocNum" INTEGER, "CashSum" NUMERIC(21,6), "CheckSum" NUMERIC(21,6), "CreditSum" NUMERIC(21,6), "TrsfrSum" NUMERIC(21,6), "BoeSum" NUMERIC(21,6), "Canceled" VARCHAR(1));
CREATE TABLE IF NOT EXISTS "VPM2" ("DocNum" INTEGER, "InvoiceId" INTEGER, "DocEntry" INTEGER, "InvType" INTEGER, "SumApplied" NUMERIC(21,6));
CREATE TABLE IF NOT EXISTS "VPM3" ("DocNum" INTEGER, "LineID" INTEGER, "CreditCard" INTEGER, "CreditSum" NUMERIC(21,6), "VoucherNum" VARCHAR(20));
CREATE TABLE IF NOT EXISTS "OCRC" ("CreditCard" INTEGER, "CardName" VARCHAR(100));
CREATE TABLE IF NOT EXISTS "OSCN" ("CardCode" VARCHAR(15), "ItemCode" VARCHAR(50), "Substitute" VARCHAR(50));
CREATE TABLE IF NOT EXISTS "OSLP" ("SlpCode" INTEGER);
CREATE TABLE IF NOT EXISTS "OSTC" ("Code" VARCHAR(8), "Name" VARCHAR(100), "CfopIn" VARCHAR(6), "CfopOut" VARCHAR(6), "TaxIcms" VARCHAR(8));
CREATE TABLE IF NOT EXISTS "OSTT" ("AbsId" INTEGER, "NfTaxId" VARCHAR(20));
CREATE TABLE IF NOT EXISTS "OTCD" ("AbsId" INTEGER, "TcdType" VARCHAR(10), "DftArCode" VARCHAR(8), "DftApCode" VARCHAR(8));
CREATE TABLE IF NOT EXISTS "OUGP" ("UgpEntry" INTEGER);
CREATE TABLE IF NOT EXISTS "OUOM" ("UomEntry" INTEGER, "UomCode" VARCHAR(20));
CREATE TABLE IF NOT EXISTS "OUSG" ("ID" INTEGER, "Usage" VARCHAR(20), "Descr" VARCHAR(100), "CFOPIIS" VARCHAR(6), "CFOPIOS" VARCHAR(6), "CFOPOIS" VARCHAR(6), "CFOPOOS" VARCHAR(6));
CREATE TABLE IF NOT EXISTS "OWDD" ("WddCode" INTEGER, "ObjType" VARCHAR(20), "DocEntry" INTEGER, "DraftEntry" INTEGER, "Status" VARCHAR(1));
CREATE TABLE IF NOT EXISTS "OWGT" ("UnitCode" INTEGER, "UnitDisply" VARCHAR(20), "WightInMG" NUMERIC(21,6));
CREATE TABLE IF NOT EXISTS "OWHS" ("WhsCode" VARCHAR(8));
CREATE TABLE IF NOT EXISTS "OWHT" ("WTCode" VARCHAR(4), "WTTypeId" INTEGER);
CREATE TABLE IF NOT EXISTS "OWTT" ("WTTypeId" INTEGER, "WTType" VARCHAR(20));
CREATE TABLE IF NOT EXISTS "OSRI" ("ItemCode" VARCHAR(50), "SysSerial" INTEGER, "IntrSerial" VARCHAR(36));
CREATE TABLE IF NOT EXISTS "SRI1" ("ItemCode" VARCHAR(50), "SysSerial" INTEGER, "BaseType" INTEGER, "BaseEntry" INTEGER, "BaseLinNum" INTEGER);
CREATE TABLE IF NOT EXISTS "STA1" ("StaCode" VARCHAR(8), "SttType" INTEGER, "Rate" NUMERIC(21,6));
CREATE TABLE IF NOT EXISTS "STC1" ("STCCode" VARCHAR(8), "STACode" VARCHAR(8), "STAType" INTEGER, "EfctivRate" NUMERIC(21,6), "CstCodeIn" VARCHAR(20));
CREATE TABLE IF NOT EXISTS "OTSC" ("ID" INTEGER, "CODE" VARCHAR(20), "Category" INTEGER, "CodeOut" VARCHAR(20));
CREATE TABLE IF NOT EXISTS "TCD1" ("AbsId" INTEGER, "TcdId" INTEGER, "Priority" INTEGER, "KeyFld_1" INTEGER, "KeyFld_2" INTEGER, "KeyFld_3" INTEGER, "UDFTable_1" VARCHAR(20), "UDFAlias_1" VARCHAR(50), "UDFTable_2" VARCHAR(20), "UDFAlias_2" VARCHAR(50), "UDFTable_3" VARCHAR(20), "UDFAlias_3" VARCHAR(50));
CREATE TABLE IF NOT EXISTS "TCD2" ("AbsId" INTEGER, "Tcd1Id" INTEGER, "KeyFld_1_V" VARCHAR(100), "KeyFld_2_V" VARCHAR(100), "KeyFld_3_V" VARCHAR(100));
CREATE TABLE IF NOT EXISTS "TCD3" ("AbsId" INTEGER, "Tcd2Id" INTEGER, "TaxCode" VARCHAR(8), "EfctFrom" TIMESTAMP, "EfctTo" TIMESTAMP);
CREATE TABLE IF NOT EXISTS "TCD5" ("Tcd3Id" INTEGER, "UsageCode" INTEGER, "Type" VARCHAR(1), "TaxCode" VARCHAR(8), "ExpTaxCode" VARCHAR(8));
CREATE TABLE IF NOT EXISTS "UGP1" ("UgpEntry" INTEGER, "UomEntry" INTEGER, "BaseQty" NUMERIC(21,6));
CREATE TABLE IF NOT EXISTS "USR6" ("UserCode" VARCHAR(25), "BPLId" INTEGER);
-- users (the add-on's SAP session is "manager", a superuser), their authorisations and the authorisation tree
CREATE TABLE IF NOT EXISTS "OUSR" ("USERID" INTEGER, "USER_CODE" VARCHAR(25), "U_NAME" VARCHAR(155), "SUPERUSER" VARCHAR(1));
CREATE TABLE IF NOT EXISTS "USR3" ("UserLink" INTEGER, "PermId" VARCHAR(20), "Permission" VARCHAR(1));
CREATE TABLE IF NOT EXISTS "OUPT" ("AbsId" INTEGER, "PermId" VARCHAR(20), "Name" VARCHAR(100), "Father" VARCHAR(20), "Options" VARCHAR(1), "IsItem" VARCHAR(1));

-- HANA takes an unquoted table name (FROM "SBO".OITM) as upper case, PostgreSQL as lower case: a view of that name
-- (simple, so it can be written too) lets the project's SQL name the tables either way
DO $$
DECLARE
    t TEXT;
BEGIN
    FOREACH t IN ARRAY ARRAY['ADM1','CINF','CRD1','CRD7','CTG1','CUFD','HLD1','IBT1','ITL1','ITM1','NNM1','OADM','OBFI','OBPL','OBTN','OCFP','OCNA','OCNT','OCPR','OCRD','OCRY','OCST','OCTG','OEXD','OHEM','OIBT','OITB','OITL','OITM','OMTP','ONCM','ONFM','ONFT','OOAT','OPSC','OPYM','ORCT','RCT2','RCT3','OVPM','VPM2','VPM3','OCRC','OSCN','OSLP','OSTC','OSTT','OTCD','OTSC','OUGP','OUOM','OUSG','OWDD','OWGT','OWHS','OWHT','OWTT','OSRI','SRI1','STA1','STC1','TCD1','TCD2','TCD3','TCD5','UGP1','USR6'] LOOP
        EXECUTE format('CREATE OR REPLACE VIEW %I AS SELECT * FROM %I', lower(t), t);
    END LOOP;
END
$$;

-- marketing documents: header "O"+suffix and its tables suffix+number (INV1 lines, INV2 line expenses, INV3 expenses,
-- INV4 taxes, INV5 withholding taxes, INV6 installments, INV9 drawn down payments, INV11 their details, INV12 tax
-- extension, INV21 referenced documents) for each document type (ODRF keeps the drafts of all of them)
DO $$
DECLARE
    sfx TEXT;
BEGIN
    FOREACH sfx IN ARRAY ARRAY['INV','RIN','DLN','RDN','RDR','QUT','DPI','CSI','CSV','RRR','IGE','PCH','RPC','PDN','RPD','POR','PQT','PRQ','DPO','CPI','CPV','PRR','IGN','DRF'] LOOP
        EXECUTE format('CREATE TABLE IF NOT EXISTS %I ("DocEntry" INTEGER, "DocNum" INTEGER, "CANCELED" VARCHAR(1), "DocStatus" VARCHAR(1), "ObjType" VARCHAR(20), "DocDate" TIMESTAMP, "DocDueDate" TIMESTAMP, "TaxDate" TIMESTAMP, "DocTime" INTEGER, "CardCode" VARCHAR(15), "CardName" VARCHAR(100), "NumAtCard" VARCHAR(100), "DocTotal" NUMERIC(21,6), "NfeValue" NUMERIC(21,6), "DiscSum" NUMERIC(21,6), "DiscPrcnt" NUMERIC(21,6), "Comments" VARCHAR(254), "JrnlMemo" VARCHAR(50), "GroupNum" INTEGER, "PeyMethod" VARCHAR(15), "Installmnt" INTEGER, "SlpCode" INTEGER, "OwnerCode" INTEGER, "Project" VARCHAR(20), "PayToCode" VARCHAR(50), "ShipToCode" VARCHAR(50), "Serial" INTEGER, "SeriesStr" VARCHAR(3), "WeightUnit" SMALLINT, "SubStr" VARCHAR(3), "Model" INTEGER, "SeqCode" INTEGER, "BPLId" INTEGER, "isIns" VARCHAR(1), "Header" VARCHAR(4000), "Footer" VARCHAR(4000), "BPChCode" VARCHAR(15), "BPChCntc" INTEGER, "VersionNum" VARCHAR(11))', 'O' || sfx);
        -- the draft a document was added from (SAP fills "draftKey" when a draft becomes a document)
        EXECUTE format('ALTER TABLE %I ADD COLUMN IF NOT EXISTS "draftKey" INTEGER', 'O' || sfx);
        EXECUTE format('CREATE OR REPLACE VIEW %I AS SELECT * FROM %I', lower('O' || sfx), 'O' || sfx);
        EXECUTE format('CREATE TABLE IF NOT EXISTS %I ("DocEntry" INTEGER, "LineNum" INTEGER, "FreeChrgBP" VARCHAR(1), "U_TX_ItemKit" VARCHAR(20), "ObjType" VARCHAR(20), "LineStatus" VARCHAR(1), "ItemCode" VARCHAR(50), "Dscription" VARCHAR(200), "Quantity" NUMERIC(21,6), "OpenCreQty" NUMERIC(21,6), "OpenQty" NUMERIC(21,6), "Price" NUMERIC(21,6), "PriceBefDi" NUMERIC(21,6), "DiscPrcnt" NUMERIC(21,6), "LineTotal" NUMERIC(21,6), "Currency" VARCHAR(3), "Rate" NUMERIC(21,6), "WhsCode" VARCHAR(8), "BaseEntry" INTEGER, "BaseType" INTEGER, "BaseLine" INTEGER, "Usage" INTEGER, "CFOPCode" VARCHAR(6), "CSTCode" VARCHAR(6), "CSTfIPI" VARCHAR(2), "CSTfPIS" VARCHAR(2), "CSTfCOFINS" VARCHAR(2), "TaxCode" VARCHAR(8), "TaxOnly" VARCHAR(1), "WtLiable" VARCHAR(1), "AcctCode" VARCHAR(15), "OcrCode" VARCHAR(8), "OcrCode2" VARCHAR(8), "OcrCode3" VARCHAR(8), "OcrCode4" VARCHAR(8), "OcrCode5" VARCHAR(8), "unitMsr" VARCHAR(100), "NumPerMsr" NUMERIC(21,6), "UomEntry" INTEGER, "UomCode" VARCHAR(20), "TreeType" VARCHAR(1), "SubCatNum" VARCHAR(50), "CodeBars" VARCHAR(254), "FreeTxt" VARCHAR(100), "LegalText" VARCHAR(254), "SlpCode" INTEGER, "DocDate" TIMESTAMP)', sfx || '1');
        EXECUTE format('CREATE OR REPLACE VIEW %I AS SELECT * FROM %I', lower(sfx || '1'), sfx || '1');
        EXECUTE format('CREATE TABLE IF NOT EXISTS %I ("DocEntry" INTEGER, "LineNum" INTEGER, "ExpnsCode" INTEGER, "LineTotal" NUMERIC(21,6), "TaxCode" VARCHAR(8), "BaseGroup" INTEGER, "ObjType" VARCHAR(20))', sfx || '2');
        EXECUTE format('CREATE OR REPLACE VIEW %I AS SELECT * FROM %I', lower(sfx || '2'), sfx || '2');
        EXECUTE format('CREATE TABLE IF NOT EXISTS %I ("DocEntry" INTEGER, "LineNum" INTEGER, "ExpnsCode" INTEGER, "LineTotal" NUMERIC(21,6), "TaxCode" VARCHAR(8), "DistrbMthd" VARCHAR(1))', sfx || '3');
        EXECUTE format('CREATE OR REPLACE VIEW %I AS SELECT * FROM %I', lower(sfx || '3'), sfx || '3');
        EXECUTE format('CREATE TABLE IF NOT EXISTS %I ("DocEntry" INTEGER, "LineNum" INTEGER, "staType" INTEGER, "RelateType" INTEGER, "StaCode" VARCHAR(8), "StcCode" VARCHAR(8), "TaxRate" NUMERIC(21,6), "TaxSum" NUMERIC(21,6), "BaseSum" NUMERIC(21,6), "NonDdctPrc" NUMERIC(21,6), "TaxInPrice" VARCHAR(1), "Exempt" VARCHAR(1), "U_Base" NUMERIC(21,6), "U_Lucro" NUMERIC(21,6), "U_Reducao1" NUMERIC(21,6), "U_ReduICMS" NUMERIC(21,6), "U_PrecoMin" NUMERIC(21,6), "TaxOnRI" VARCHAR(1))', sfx || '4');
        EXECUTE format('CREATE OR REPLACE VIEW %I AS SELECT * FROM %I', lower(sfx || '4'), sfx || '4');
        EXECUTE format('CREATE TABLE IF NOT EXISTS %I ("AbsEntry" INTEGER, "LineNum" INTEGER, "WTCode" VARCHAR(4), "Rate" NUMERIC(21,6), "TaxbleAmnt" NUMERIC(21,6), "WTAmnt" NUMERIC(21,6), "Category" VARCHAR(1), "Doc1LineNo" INTEGER)', sfx || '5');
        EXECUTE format('CREATE OR REPLACE VIEW %I AS SELECT * FROM %I', lower(sfx || '5'), sfx || '5');
        EXECUTE format('CREATE TABLE IF NOT EXISTS %I ("DocEntry" INTEGER, "InstlmntID" INTEGER, "DueDate" TIMESTAMP, "InsTotal" NUMERIC(21,6), "InstPrcnt" NUMERIC(21,6), "PaidToDate" NUMERIC(21,6))', sfx || '6');
        EXECUTE format('CREATE OR REPLACE VIEW %I AS SELECT * FROM %I', lower(sfx || '6'), sfx || '6');
        EXECUTE format('CREATE TABLE IF NOT EXISTS %I ("BaseAbs" INTEGER, "BaseDocNum" INTEGER, "ObjType" VARCHAR(20), "DrawnSum" NUMERIC(21,6))', sfx || '9');
        EXECUTE format('CREATE OR REPLACE VIEW %I AS SELECT * FROM %I', lower(sfx || '9'), sfx || '9');
        EXECUTE format('CREATE TABLE IF NOT EXISTS %I ("DocEntry" INTEGER, "LineNum" INTEGER, "BaseAbs" INTEGER, "BaseType" INTEGER, "LineTotal" NUMERIC(21,6), "IsAllDrawn" VARCHAR(1))', sfx || '11');
        EXECUTE format('CREATE OR REPLACE VIEW %I AS SELECT * FROM %I', lower(sfx || '11'), sfx || '11');
        EXECUTE format('CREATE TABLE IF NOT EXISTS %I ("DocEntry" INTEGER, "ObjectType" VARCHAR(20), "MainUsage" VARCHAR(20), "Carrier" VARCHAR(15), "Vehicle" VARCHAR(20), "VidState" VARCHAR(2), "Incoterms" VARCHAR(1), "PackDesc" VARCHAR(100), "QoP" VARCHAR(20), "NoSU" INTEGER, "Brand" VARCHAR(100), "GrsWeight" NUMERIC(21,6), "NetWeight" NUMERIC(21,6), "NfRef" VARCHAR(254), "State" VARCHAR(3), "TaxId0" VARCHAR(32), "TaxId1" VARCHAR(32), "TaxId4" VARCHAR(32), "StreetB" VARCHAR(100), "StreetNoB" VARCHAR(100), "BlockB" VARCHAR(100), "BuildingB" VARCHAR(254), "ZipCodeB" VARCHAR(20), "CityB" VARCHAR(100), "CountyB" VARCHAR(100), "StateB" VARCHAR(3), "CountryB" VARCHAR(3), "AddrTypeB" VARCHAR(100), "StreetS" VARCHAR(100), "StreetNoS" VARCHAR(100), "BlockS" VARCHAR(100), "BuildingS" VARCHAR(254), "ZipCodeS" VARCHAR(20), "CountyS" VARCHAR(100), "StateS" VARCHAR(3), "AddrTypeS" VARCHAR(100))', sfx || '12');
        EXECUTE format('CREATE OR REPLACE VIEW %I AS SELECT * FROM %I', lower(sfx || '12'), sfx || '12');
        EXECUTE format('CREATE TABLE IF NOT EXISTS %I ("DocEntry" INTEGER, "LineNum" INTEGER, "RefDocEntr" INTEGER, "RefDocNum" INTEGER, "RefObjType" INTEGER, "LinkRefTyp" VARCHAR(2), "AccessKey" VARCHAR(44), "IssuerCNPJ" VARCHAR(14), "IssuerCode" VARCHAR(2))', sfx || '21');
        EXECUTE format('CREATE OR REPLACE VIEW %I AS SELECT * FROM %I', lower(sfx || '21'), sfx || '21');
    END LOOP;
END
$$;
ALTER TABLE "ODRF" ADD COLUMN IF NOT EXISTS "WddStatus" VARCHAR(1);
CREATE OR REPLACE VIEW odrf AS SELECT * FROM "ODRF";

-- a company always has its one row of company details (OADM, unidade de peso padrão kg) and of version (CINF: SAP Business One 10.0 PL04)
INSERT INTO "OADM" ("Code", "MltpBrnchs", "SumDec", "PriceDec", "QtyDec", "WeightUnit") SELECT 1, 'N', 2, 2, 2, 3 WHERE NOT EXISTS (SELECT 1 FROM "OADM");
INSERT INTO "CINF" ("Version") SELECT 1000040 WHERE NOT EXISTS (SELECT 1 FROM "CINF");
-- e o seu endereço (ADM1: o estado é o que a empresa informa nos seus detalhes)
INSERT INTO "ADM1" ("Code") SELECT 1 WHERE NOT EXISTS (SELECT 1 FROM "ADM1");
INSERT INTO "OUSR" ("USERID", "USER_CODE", "U_NAME", "SUPERUSER") SELECT 1, 'manager', 'manager', 'Y' WHERE NOT EXISTS (SELECT 1 FROM "OUSR");

-- the fiscal models of SAP's Brazilian localization that the NF-e rules read (ONFM: 39 is the NF-e, model 55)
INSERT INTO "ONFM" ("AbsEntry", "NfmCode") SELECT 39, '55' WHERE NOT EXISTS (SELECT 1 FROM "ONFM" WHERE "AbsEntry" = 39);
-- da localização Brasil, só as linhas que o código usa: os municípios (OCNT) de São Paulo e do Rio de Janeiro, um NCM
-- (ONCM), a utilização de venda (OUSG) com os CFOPs de saída dentro e fora do estado a que ela leva (OCFP)
INSERT INTO "OCNT" ("AbsId", "Code", "Name", "State", "Country", "IbgeCode") SELECT * FROM (VALUES (3550308, '3550308', 'São Paulo', 'SP', 'BR', '3550308'),
    (3304557, '3304557', 'Rio de Janeiro', 'RJ', 'BR', '3304557')) v WHERE NOT EXISTS (SELECT 1 FROM "OCNT");
INSERT INTO "ONCM" ("AbsEntry", "NcmCode", "Descrip") SELECT 1, '84713012', 'Computadores' WHERE NOT EXISTS (SELECT 1 FROM "ONCM");
INSERT INTO "OCFP" ("AbsEntry", "Code", "Descrip") SELECT * FROM (VALUES (1, '5102', 'Venda de mercadoria adquirida'), (2, '6102', 'Venda de mercadoria adquirida'))
    v WHERE NOT EXISTS (SELECT 1 FROM "OCFP");
INSERT INTO "OUSG" ("ID", "Usage", "Descr", "CFOPOIS", "CFOPOOS") SELECT 1, 'Venda', 'Venda de mercadoria', '5102', '6102' WHERE NOT EXISTS (SELECT 1 FROM "OUSG");

-- SBO_SP_TransactionNotification, as SAP creates it in a company: SAP calls it in the transaction of every add (A),
-- update (U), removal (D), cancel (C) and close (L) of a business object, and an error other than 0 undoes the change.
-- Add-ons write their calls before its return values. HANA's SQLScript procedure is a PL/pgSQL function here;
-- the HANA lines the add-ons write into it run through Nampula.DI's stand-in translation (Connection.HanaDdlParaPostgreSql).
DO $$
BEGIN
    IF to_regproc(quote_ident(current_schema()) || '."SBO_SP_TransactionNotification"') IS NULL THEN
        CREATE FUNCTION "SBO_SP_TransactionNotification" (object_type varchar(30), transaction_type char(1),
            num_of_cols_in_key int, list_of_key_cols_tab_del varchar(255), list_of_cols_val_tab_del varchar(255))
        RETURNS TABLE (error int, error_message varchar(200)) LANGUAGE plpgsql AS $f$
DECLARE
BEGIN
    error := 0;
    error_message := N'Ok';
    -- ADD YOUR CODE HERE
    -- Select the return values
    RETURN NEXT;
END
$f$;
    END IF;
END
$$;

-- tables the NF-e mapping and the cancel read by raw SQL: bar codes per unit (OBCD, ITM12), the tax codes' predefined
-- texts (OSTA, OPDT), the internal reconciliations of a document (ITR1)
CREATE TABLE IF NOT EXISTS "OBCD" ("BcdEntry" INTEGER, "BcdCode" VARCHAR(254), "BcdName" VARCHAR(100), "ItemCode" VARCHAR(50), "UomEntry" INTEGER);
CREATE TABLE IF NOT EXISTS "ITM12" ("ItemCode" VARCHAR(50), "UomType" VARCHAR(1), "UomEntry" INTEGER, "BcdEntDft" INTEGER);
CREATE TABLE IF NOT EXISTS "OSTA" ("Code" VARCHAR(8), "Name" VARCHAR(100), "TextCode" INTEGER);
CREATE TABLE IF NOT EXISTS "OPDT" ("AbsEntry" INTEGER, "Text" TEXT);
CREATE TABLE IF NOT EXISTS "ITR1" ("ReconNum" INTEGER, "SrcObjTyp" VARCHAR(20), "SrcObjAbs" INTEGER, "ReconSum" NUMERIC(21,6));
-- the weight units a company is created with (OWGT)
INSERT INTO "OWGT" ("UnitCode", "UnitDisply", "WightInMG") SELECT * FROM (VALUES (1, 'mg', 1), (2, 'g', 1000), (3, 'kg', 1000000), (4, 't', 1000000000)) v WHERE NOT EXISTS (SELECT 1 FROM "OWGT");
-- the countries a company is created with (OCRY; here only Brazil, the one the documents use)
INSERT INTO "OCRY" ("Code", "Name") SELECT 'BR', 'Brasil' WHERE NOT EXISTS (SELECT 1 FROM "OCRY" WHERE "Code" = 'BR');
-- os estados do Brasil (OCST) e o grupo de itens padrão (OITB) com que o SAP cria uma empresa da localização Brasil
INSERT INTO "OCST" ("Code", "Country", "Name") SELECT c, 'BR', n FROM (VALUES ('AC', 'Acre'), ('AL', 'Alagoas'), ('AP', 'Amapá'), ('AM', 'Amazonas'),
    ('BA', 'Bahia'), ('CE', 'Ceará'), ('DF', 'Distrito Federal'), ('ES', 'Espírito Santo'), ('GO', 'Goiás'), ('MA', 'Maranhão'),
    ('MT', 'Mato Grosso'), ('MS', 'Mato Grosso do Sul'), ('MG', 'Minas Gerais'), ('PA', 'Pará'), ('PB', 'Paraíba'), ('PR', 'Paraná'),
    ('PE', 'Pernambuco'), ('PI', 'Piauí'), ('RJ', 'Rio de Janeiro'), ('RN', 'Rio Grande do Norte'), ('RS', 'Rio Grande do Sul'),
    ('RO', 'Rondônia'), ('RR', 'Roraima'), ('SC', 'Santa Catarina'), ('SP', 'São Paulo'), ('SE', 'Sergipe'), ('TO', 'Tocantins')) v(c, n)
    WHERE NOT EXISTS (SELECT 1 FROM "OCST" WHERE "Country" = 'BR');
INSERT INTO "OITB" ("ItmsGrpCod", "ItmsGrpNam") SELECT 100, 'Itens' WHERE NOT EXISTS (SELECT 1 FROM "OITB" WHERE "ItmsGrpCod" = 100);

-- TaxOne (add-on fiscal que o InvoiceOne pressupõe instalado na empresa): os campos de usuário que ele cria nas tabelas
-- do SAP e que o código lê sempre, cada um com sua linha em CUFD (onde SAP registra os campos de usuário): nos itens
-- (OITM: EX TIPI, código Anvisa, GTIN tributável), nos parceiros (OCRD: indicador da IE do destinatário, a última
-- resposta do provedor de regularidade, prestador de serviços), no cabeçalho de cada documento de marketing (indicadores de exigibilidade e de
-- incentivo fiscal do ISS, chave de acesso do documento fiscal) e nas suas linhas (indicador de que o item compõe o total da nota)
DO $$
DECLARE
    f TEXT[];
    sfx TEXT;
    campos TEXT[] := ARRAY[['OITM','TX_ExIpi','VARCHAR(10)','EX TIPI','A'], ['OITM','TX_CodAnvi','VARCHAR(20)','Código Anvisa','A'],
                           ['OITM','TX_CodEANTrib','VARCHAR(20)','Código CEAN Tributável','A'], ['OCRD','TX_IndIEDest','VARCHAR(1)','Indicador de Insc. Estadual','A'],
                           ['OCRD','TX_RegSituacao','VARCHAR(20)','Situação','A'],
                           ['OCRD','TX_RegDescricao','VARCHAR(254)','Descrição','A'], ['OCRD','TX_RegDataConsulta','TIMESTAMP','Consulta','D'],
                           ['OCRD','TX_PrestServ','VARCHAR(1)','Prestador de Serviços','A']];
BEGIN
    FOREACH sfx IN ARRAY ARRAY['INV','RIN','DLN','RDN','RDR','QUT','DPI','CSI','CSV','RRR','IGE','PCH','RPC','PDN','RPD','POR','PQT','PRQ','DPO','CPI','CPV','PRR','IGN','DRF'] LOOP
        campos := campos || ARRAY[['O' || sfx,'TX_IndExiNfe','VARCHAR(2)','Indicador de Exigibilidade do ISS','A'], ['O' || sfx,'TX_IndIncentivo','VARCHAR(2)','Indicador de Incentivo Fiscal','A'],
                                  ['O' || sfx,'ChaveAcesso','VARCHAR(50)','Chave de Acesso','A'],
                                  [sfx || '1','TX_IndTot','VARCHAR(1)','Compõe o Total da Nota','A']];
    END LOOP;
    FOREACH f SLICE 1 IN ARRAY campos LOOP
        EXECUTE format('ALTER TABLE %I ADD COLUMN IF NOT EXISTS %I %s', f[1], 'U_' || f[2], f[3]);
        INSERT INTO "CUFD" ("TableID", "FieldID", "AliasID", "Descr", "EditType")
            SELECT f[1], (SELECT COUNT(*) FROM "CUFD" WHERE "TableID" = f[1]), f[2], f[4], f[5]
            WHERE NOT EXISTS (SELECT 1 FROM "CUFD" WHERE "TableID" = f[1] AND "AliasID" = f[2]);
    END LOOP;
END
$$;
-- as visões simples de nome minúsculo passam a mostrar as colunas novas
DO $$
DECLARE
    t TEXT;
BEGIN
    FOREACH t IN ARRAY ARRAY['OITM','OCRD','INV','RIN','DLN','RDN','RDR','QUT','DPI','CSI','CSV','RRR','IGE','PCH','RPC','PDN','RPD','POR','PQT','PRQ','DPO','CPI','CPV','PRR','IGN','DRF'] LOOP
        IF length(t) = 3 THEN
            EXECUTE format('CREATE OR REPLACE VIEW %I AS SELECT * FROM %I', lower(t || '1'), t || '1');
            t := 'O' || t;
        END IF;
        EXECUTE format('CREATE OR REPLACE VIEW %I AS SELECT * FROM %I', lower(t), t);
    END LOOP;
END
$$;

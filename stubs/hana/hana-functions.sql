-- HANA stand-in set-up: PostgreSQL 15 stands in for SAP HANA (no HANA server can be had here).
-- Nampula.DI opens PostgreSQL with Npgsql when the connection's server type is HANA; every HANA schema
-- (DBInvOne, the SAP company, ...) is a schema of the one database "invoiceone". The project's HANA SQL is not
-- rewritten: this script creates in PostgreSQL what HANA offers and PostgreSQL lacks and the code (or Nampula.DI's
-- own HANA SQL) uses. Unquoted HANA names are upper case, PostgreSQL folds them to lower case: names are lower case here.
-- Run it once per database: psql -h 127.0.0.1 -U postgres -d invoiceone -f stubs/hana/hana-functions.sql

-- SELECT ... FROM DUMMY
CREATE OR REPLACE VIEW public.dummy AS SELECT 'X'::varchar(1) AS dummy;

-- IFNULL(a, b)
CREATE OR REPLACE FUNCTION public.ifnull(anycompatible, anycompatible) RETURNS anycompatible
    LANGUAGE sql IMMUTABLE AS 'SELECT COALESCE($1, $2)';

-- SECONDS_BETWEEN(a, b): seconds from a to b
CREATE OR REPLACE FUNCTION public.seconds_between(timestamptz, timestamptz) RETURNS bigint
    LANGUAGE sql IMMUTABLE AS 'SELECT CAST(EXTRACT(EPOCH FROM ($2 - $1)) AS bigint)';

-- CURRENT_IDENTITY_VALUE(): last identity value made by this session (Nampula.DI reads it after an INSERT)
CREATE OR REPLACE FUNCTION public.current_identity_value() RETURNS bigint
    LANGUAGE sql VOLATILE AS 'SELECT lastval()';

-- HANA compares a character string with a number as numbers (SAP's "ObjType" '13' with InvoiceOne's "DocType" 13)
CREATE OR REPLACE FUNCTION public.hana_eq(text, integer) RETURNS boolean
    LANGUAGE sql IMMUTABLE AS 'SELECT $1::numeric = $2';
DO $$ BEGIN
    IF NOT EXISTS (SELECT 1 FROM pg_operator WHERE oprname = '=' AND oprleft = 'text'::regtype AND oprright = 'integer'::regtype) THEN
        CREATE OPERATOR public.= (LEFTARG = text, RIGHTARG = integer, FUNCTION = public.hana_eq);
    END IF;
END $$;

-- Column types HANA has and PostgreSQL lacks (without length: a PostgreSQL domain takes none)
DO $$ BEGIN
    IF NOT EXISTS (SELECT 1 FROM pg_type WHERE typname = 'nclob') THEN CREATE DOMAIN public.nclob AS text; END IF;
    IF NOT EXISTS (SELECT 1 FROM pg_type WHERE typname = 'blob') THEN CREATE DOMAIN public.blob AS bytea; END IF;
END $$;

-- HANA's catalog views (SYS.SCHEMAS, SYS.TABLES, SYS.TABLE_COLUMNS, SYS.PROCEDURES), the columns the code reads
CREATE SCHEMA IF NOT EXISTS sys;

CREATE OR REPLACE VIEW sys.schemas AS
    SELECT nspname::varchar(256) AS schema_name
    FROM pg_namespace;

CREATE OR REPLACE VIEW sys.tables AS
    SELECT table_schema::varchar(256) AS schema_name, table_name::varchar(256) AS table_name
    FROM information_schema.tables
    WHERE table_type = 'BASE TABLE';

CREATE OR REPLACE VIEW sys.table_columns AS
    SELECT table_schema::varchar(256) AS schema_name, table_name::varchar(256) AS table_name,
           column_name::varchar(256) AS column_name, ordinal_position::integer AS position,
           upper(CASE WHEN data_type = 'character varying' THEN 'NVARCHAR'
                      WHEN data_type = 'text' THEN 'NCLOB'
                      WHEN data_type = 'bytea' THEN 'BLOB'
                      WHEN data_type LIKE 'timestamp%' THEN 'TIMESTAMP'
                      ELSE data_type END)::varchar(256) AS data_type_name,
           character_maximum_length::integer AS length
    FROM information_schema.columns;

CREATE OR REPLACE VIEW sys.procedures AS
    SELECT n.nspname::varchar(256) AS schema_name, p.proname::varchar(256) AS procedure_name
    FROM pg_proc p JOIN pg_namespace n ON n.oid = p.pronamespace
    WHERE p.prokind = 'p';

-- CALL SYS.GET_OBJECT_DEFINITION('schema', 'object'): the creation statement of a procedure (one row)
CREATE OR REPLACE PROCEDURE sys.get_object_definition(schema_name varchar, object_name varchar, INOUT object_creation_statement text DEFAULT NULL)
    LANGUAGE plpgsql AS $$
BEGIN
    SELECT pg_get_functiondef(p.oid) INTO object_creation_statement
    FROM pg_proc p JOIN pg_namespace n ON n.oid = p.pronamespace
    WHERE n.nspname = schema_name AND p.proname = object_name
    LIMIT 1;
END $$;

-- HANA compara INTEGER com NVARCHAR convertendo o texto (o DocType inteiro do InvoiceOne com o ObjType texto do SAP)
CREATE OR REPLACE FUNCTION public.hana_int_eq_varchar(integer, character varying) RETURNS boolean
    LANGUAGE sql IMMUTABLE AS $$ SELECT $1 = $2::integer $$;
DO $$ BEGIN
    IF NOT EXISTS (SELECT 1 FROM pg_operator WHERE oprname = '=' AND oprleft = 'integer'::regtype AND oprright = 'character varying'::regtype) THEN
        CREATE OPERATOR public.= (LEFTARG = integer, RIGHTARG = character varying, FUNCTION = public.hana_int_eq_varchar);
    END IF;
END $$;

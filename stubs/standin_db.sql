-- Stand-in database for the agent's runs on this machine (SQL Server is not here): the tables that
-- modes "1" and "2" read and write, for SQLite through the ADODB stand-in.
-- sqlite3 VAD10.db < stubs/standin_db.sql
CREATE TABLE MA_MONEDAS (
    c_CodMoneda   TEXT PRIMARY KEY,
    c_Descripcion TEXT,
    c_Simbolo     TEXT,
    n_Factor      REAL,
    n_Decimales   INTEGER,
    b_Preferencia INTEGER
);
INSERT INTO MA_MONEDAS VALUES ('0000000001', 'Bolivar', 'Bs', 1, 2, 1);
INSERT INTO MA_MONEDAS VALUES ('0000000002', 'Dolar', '$', 36.5, 2, 0);

CREATE TABLE MA_CORRELATIVOS (
    cu_Campo   TEXT PRIMARY KEY,
    cu_Formato TEXT,
    nu_Valor   INTEGER
);

CREATE TABLE TMP_CONTROL_ENVIO_STELLAR_SAP (
    Origen               TEXT,
    CodLocalidad         TEXT,
    Concepto             TEXT,
    CorrelativoDocumento TEXT,
    FechaCierre          TEXT,
    CorrelativoCierre    TEXT,
    ProcesadoEn          TIMESTAMP DEFAULT CURRENT_TIMESTAMP,
    XMLEnviado           TEXT,
    XMLDebug             TEXT
);

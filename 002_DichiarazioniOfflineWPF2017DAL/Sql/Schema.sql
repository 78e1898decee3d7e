-- Database delle dichiarazioni (SQL Server Compact): tabelle e righe delle lookup.
-- Eseguito quando il file del database non esiste; le istruzioni finiscono con ';' a fine riga.

CREATE TABLE [Stati] ([Id] INT IDENTITY(1,1) PRIMARY KEY, [Codice] NVARCHAR(10) NOT NULL, [Descrizione] NVARCHAR(100) NOT NULL);
-- Le altre lookup hanno Id fissi: l'applicazione li legge come codici.
CREATE TABLE [TipoInQualitaDi] ([Id] INT PRIMARY KEY, [Codice] NVARCHAR(10) NOT NULL, [Descrizione] NVARCHAR(100) NOT NULL);
CREATE TABLE [TipoSedi] ([Id] INT PRIMARY KEY, [Codice] NVARCHAR(10) NOT NULL, [Descrizione] NVARCHAR(100) NOT NULL);
CREATE TABLE [TipoPensione] ([Id] INT PRIMARY KEY, [Codice] NVARCHAR(10) NOT NULL, [Descrizione] NVARCHAR(100) NOT NULL);
CREATE TABLE [TipoModello] ([Id] INT PRIMARY KEY, [Codice] NVARCHAR(10) NOT NULL, [Descrizione] NVARCHAR(100) NOT NULL);
CREATE TABLE [TipoPresentatore] ([Id] INT PRIMARY KEY, [Codice] NVARCHAR(10) NOT NULL, [Descrizione] NVARCHAR(100) NOT NULL);
CREATE TABLE [TipoStatoCivile] ([Id] INT PRIMARY KEY, [Codice] NVARCHAR(10) NOT NULL, [Descrizione] NVARCHAR(100) NOT NULL);
CREATE TABLE [TipoCfPIva] ([Id] INT PRIMARY KEY, [Codice] NVARCHAR(10) NOT NULL, [Descrizione] NVARCHAR(100) NOT NULL);
CREATE TABLE [TipoDocumento] ([Id] INT PRIMARY KEY, [Codice] NVARCHAR(10) NOT NULL, [Descrizione] NVARCHAR(100) NOT NULL);

CREATE TABLE [Acquisitore] ([Id] INT IDENTITY(1,1) PRIMARY KEY, [CodiceFiscale] NVARCHAR(16), [Nome] NVARCHAR(100), [Cognome] NVARCHAR(100), [DataNascita] DATETIME);

CREATE TABLE [AnagraficaFornitore] ([Id] INT IDENTITY(1,1) PRIMARY KEY, [IdTipoFornitore] INT NOT NULL, [IdTipoDomiciliazione] INT NOT NULL, [IdTipoCFPIva] INT NOT NULL,
    [CodFiscPIva] NVARCHAR(16), [UtentePeriferico] NVARCHAR(3), [Denominazione] NVARCHAR(200), [Cognome] NVARCHAR(100), [Nome] NVARCHAR(100),
    [Via] NVARCHAR(200), [Cap] NVARCHAR(5), [Provincia] NVARCHAR(2), [Comune] NVARCHAR(100),
    [Telefono] NVARCHAR(30), [Cellulare] NVARCHAR(30), [Fax] NVARCHAR(30), [Email] NVARCHAR(100), [Pec] NVARCHAR(100), [EmailConferma] NVARCHAR(100), [PecConferma] NVARCHAR(100));

CREATE TABLE [Contatto] ([Id] INT IDENTITY(1,1) PRIMARY KEY, [Telefono] NVARCHAR(30), [Cellulare] NVARCHAR(30), [Fax] NVARCHAR(30), [Email] NVARCHAR(100), [Pec] NVARCHAR(100));

CREATE TABLE [Titolare] ([Id] INT IDENTITY(1,1) PRIMARY KEY, [CodiceFiscale] NVARCHAR(16), [Nome] NVARCHAR(100), [Cognome] NVARCHAR(100), [DataNascita] DATETIME,
    [CodiceStato] NVARCHAR(10), [Provincia] NVARCHAR(2), [Comune] NVARCHAR(100), [CittaEstero] NVARCHAR(100), [Via] NVARCHAR(200), [Cap] NVARCHAR(5), [IdTipoStatoCivile] INT);

CREATE TABLE [Presentatore] ([Id] INT IDENTITY(1,1) PRIMARY KEY, [IdTipoSoggetto] INT, [CodiceFiscale] NVARCHAR(16), [Nome] NVARCHAR(100), [Cognome] NVARCHAR(100), [DataNascita] DATETIME,
    [CodiceStato] NVARCHAR(10), [Provincia] NVARCHAR(2), [Comune] NVARCHAR(100), [CittaEstero] NVARCHAR(100), [Via] NVARCHAR(200), [Cap] NVARCHAR(5), [DescrTipoSoggetto] NVARCHAR(200));

CREATE TABLE [RappresentanteLegale] ([Id] INT IDENTITY(1,1) PRIMARY KEY, [IdTipoCfPIva] INT, [CodiceFiscale] NVARCHAR(16), [PartitaIva] NVARCHAR(11),
    [Nome] NVARCHAR(100), [Cognome] NVARCHAR(100), [DataNascita] DATETIME,
    [CodiceStatoNascita] NVARCHAR(10), [ProvinciaNascita] NVARCHAR(2), [ComuneNascita] NVARCHAR(100), [CittaEsteroNascita] NVARCHAR(100),
    [IdInQualitaDi] INT, [FlagPresDatiResidenza] BIT NOT NULL DEFAULT 0,
    [CodiceStato] NVARCHAR(10), [Provincia] NVARCHAR(2), [Comune] NVARCHAR(100), [CittaEstero] NVARCHAR(100), [Via] NVARCHAR(200), [Cap] NVARCHAR(5), [Denominazione] NVARCHAR(200));

CREATE TABLE [Package] ([Id] INT IDENTITY(1,1) PRIMARY KEY, [NomeFile] NVARCHAR(200) NOT NULL, [DataCreazione] DATETIME NOT NULL);

CREATE TABLE [Dichiarazione] ([Id] INT IDENTITY(1,1) PRIMARY KEY,
    [StringaValue] NVARCHAR(32) NOT NULL, [AnnoEmissione] INT NOT NULL, [IdTipoPensione] INT, [IdTipoModello] INT NOT NULL,
    [IdTipoIndennita] INT NOT NULL DEFAULT 0, [IdTipoAS] INT NOT NULL DEFAULT 0, [Progressivo] INT,
    [DataPresentazione] DATETIME NOT NULL, [DataTrasmissione] DATETIME, [Categoria] NVARCHAR(50), [Certificato] NVARCHAR(50), [IdSede] NVARCHAR(10),
    [FlagPresRappLeg] BIT NOT NULL DEFAULT 0, [IdTitolare] INT NOT NULL, [IdPresentatore] INT, [IdRappresentanteLegale] INT, [IdContatto] INT,
    [AcqCodiceFiscale] NVARCHAR(16), [AcqNome] NVARCHAR(100), [AcqCognome] NVARCHAR(100), [AcqDataNascita] DATETIME,
    [FlagLegittimato] BIT NOT NULL DEFAULT 0, [IdTipoSoggLegittimato] INT, [DataDecesso] DATETIME, [DescrizioneLegittimato] NVARCHAR(200),
    [IdPackage] INT, [FlagAnnullamento] BIT NOT NULL DEFAULT 0);

CREATE TABLE [ICRIC_Accompagnamento] ([IdDichiarazione] INT PRIMARY KEY, [FlagNoDichResidDichiarante] BIT NOT NULL DEFAULT 0, [IsConsegnatoCert] BIT NOT NULL DEFAULT 0);
CREATE TABLE [ICLAV] ([IdDichiarazione] INT PRIMARY KEY, [FlagNoDichResidDichiarante] BIT NOT NULL DEFAULT 0, [IsConsegnatoCert] BIT NOT NULL DEFAULT 0);
CREATE TABLE [ACC_AS_PS] ([IdDichiarazione] INT PRIMARY KEY, [FlagNoDichResidDichiarante] BIT NOT NULL DEFAULT 0);

CREATE TABLE [AltroGenitore] ([Id] INT IDENTITY(1,1) PRIMARY KEY, [IdTipoCfPIva] INT, [CodiceFiscale] NVARCHAR(16), [PartitaIva] NVARCHAR(11),
    [Nome] NVARCHAR(100), [Cognome] NVARCHAR(100), [DataNascita] DATETIME,
    [CodiceStatoNascita] NVARCHAR(10), [ProvinciaNascita] NVARCHAR(2), [ComuneNascita] NVARCHAR(100), [CittaEsteroNascita] NVARCHAR(100),
    [CodiceStato] NVARCHAR(10), [Provincia] NVARCHAR(2), [Comune] NVARCHAR(100), [CittaEstero] NVARCHAR(100), [Via] NVARCHAR(200), [Cap] NVARCHAR(5), [IdContatto] INT);

CREATE TABLE [Istituto] ([Id] INT IDENTITY(1,1) PRIMARY KEY, [Denominazione] NVARCHAR(200), [CodiceMeccanografico] NVARCHAR(20), [CodiceFiscale] NVARCHAR(16),
    [Provincia] NVARCHAR(2), [Comune] NVARCHAR(100), [Via] NVARCHAR(200), [Cap] NVARCHAR(5), [IdContatto] INT);

CREATE TABLE [DecretoAffidamento] ([Id] INT IDENTITY(1,1) PRIMARY KEY, [Luogo] NVARCHAR(100), [Sezione] NVARCHAR(50), [Numero] NVARCHAR(50), [DataDecreto] DATETIME, [Dal] DATETIME, [Al] DATETIME);

CREATE TABLE [ICRIC_Frequenza] ([IdDichiarazione] INT PRIMARY KEY,
    [FlagDatiAltroGenitore] BIT NOT NULL DEFAULT 0, [FlagStessaResidenza] BIT NOT NULL DEFAULT 0, [FlagComunicazioniAltroGen] BIT NOT NULL DEFAULT 0, [IdAltroGenitore] INT,
    [FlagEtaCompresa5_6_15_16] BIT NOT NULL DEFAULT 0, [FlagFreqScuolaObbligo] BIT NOT NULL DEFAULT 0, [DataInterruzioneScuolaObbl] DATETIME,
    [FlagFreqScuoleNoObbligo] BIT NOT NULL DEFAULT 0, [DataInizioFreqScuoleNoObbligo] DATETIME, [IdTipoCambioIstituto] INT NOT NULL DEFAULT 0, [IdIstituto] INT,
    [FlagFreqCorsiFormaz] BIT NOT NULL DEFAULT 0, [DataInizioFreqCorsiFormaz] DATETIME, [IdDecretoAffidamento] INT);

-- FlagAltroGenitore: 0 documento del rappresentante legale, 1 documento dell'altro genitore.
CREATE TABLE [DocumentoRiconoscimento] ([Id] INT IDENTITY(1,1) PRIMARY KEY, [IdDichiarazione] INT NOT NULL, [FlagAltroGenitore] BIT NOT NULL DEFAULT 0,
    [IdTipoDocumento] INT, [Numero] NVARCHAR(50), [RilasciatoDa] NVARCHAR(100), [DataRilascio] DATETIME, [DataScadenza] DATETIME);

CREATE TABLE [Ricovero] ([Id] INT IDENTITY(1,1) PRIMARY KEY, [IdDichiarazione] INT NOT NULL, [Anno] INT NOT NULL,
    [Gratuito] BIT NOT NULL DEFAULT 0, [AttualmenteRicoverato] BIT NOT NULL DEFAULT 0, [DataAttualRicovero] DATETIME, [InPassatoGratuito] BIT NOT NULL DEFAULT 0);
CREATE TABLE [PeriodoRicovero] ([Id] INT IDENTITY(1,1) PRIMARY KEY, [IdRicovero] INT NOT NULL, [Dal] DATETIME, [Al] DATETIME);

CREATE TABLE [AttivitaLavorativa] ([Id] INT IDENTITY(1,1) PRIMARY KEY, [IdDichiarazione] INT NOT NULL, [Anno] INT NOT NULL,
    [FlagLegge68] BIT NOT NULL DEFAULT 0, [FlagHaPrestatoAutonoma] BIT NOT NULL DEFAULT 0, [FlagHaPrestatoDipendente] BIT NOT NULL DEFAULT 0,
    [FlagPrestaAutonoma] BIT NOT NULL DEFAULT 0, [FlagPrestaDipendente] BIT NOT NULL DEFAULT 0, [FlagNoAttivita] BIT NOT NULL DEFAULT 0, [FlagOccupato] BIT NOT NULL DEFAULT 0);
CREATE TABLE [PeriodoAttivitaLavorativa] ([Id] INT IDENTITY(1,1) PRIMARY KEY, [IdAttivitaLavorativa] INT NOT NULL, [TipoAttivita] INT NOT NULL,
    [Importo] NUMERIC(18,2), [Dal] DATETIME, [Al] DATETIME);

CREATE TABLE [SoggiornoItalia] ([Id] INT IDENTITY(1,1) PRIMARY KEY, [IdDichiarazione] INT NOT NULL, [Anno] INT NOT NULL,
    [CodiceStato] NVARCHAR(10), [Provincia] NVARCHAR(2), [Comune] NVARCHAR(100), [CittaEstero] NVARCHAR(100), [Via] NVARCHAR(200), [Cap] NVARCHAR(5));
CREATE TABLE [SoggiornoEstero] ([Id] INT IDENTITY(1,1) PRIMARY KEY, [IdDichiarazione] INT NOT NULL, [Anno] INT NOT NULL,
    [CodiceStato] NVARCHAR(10), [Provincia] NVARCHAR(2), [Comune] NVARCHAR(100), [CittaEstero] NVARCHAR(100), [Via] NVARCHAR(200), [Cap] NVARCHAR(5), [Dal] DATETIME, [Al] DATETIME);

CREATE TABLE [RicoveroACC_AS_PS] ([Id] INT IDENTITY(1,1) PRIMARY KEY, [IdDichiarazione] INT NOT NULL, [Anno] INT NOT NULL,
    [HasNotRicovero] BIT NOT NULL DEFAULT 0, [HasRicoveroCaricoSSN] BIT NOT NULL DEFAULT 0, [HasRicoveroCaricoProprio] BIT NOT NULL DEFAULT 0,
    [HasRicoveroCorrenteCaricoSSN] BIT NOT NULL DEFAULT 0, [HasRicoveroCorrenteCaricoProrprio] BIT NOT NULL DEFAULT 0);
CREATE TABLE [PeriodoRicoveroACC_AS_PS] ([Id] INT IDENTITY(1,1) PRIMARY KEY, [IdRicoveroACC_AS_PS] INT NOT NULL, [IdDichiarazione] INT NOT NULL,
    [TipoRicovero] INT NOT NULL, [Istituto] NVARCHAR(200), [DataInizio] DATETIME, [DataFine] DATETIME, [Importo] NUMERIC(18,2));

INSERT INTO [Stati] ([Codice],[Descrizione]) VALUES ('I','ITALIA');
INSERT INTO [Stati] ([Codice],[Descrizione]) VALUES ('AL','ALBANIA');
INSERT INTO [Stati] ([Codice],[Descrizione]) VALUES ('AR','ARGENTINA');
INSERT INTO [Stati] ([Codice],[Descrizione]) VALUES ('AU','AUSTRALIA');
INSERT INTO [Stati] ([Codice],[Descrizione]) VALUES ('AT','AUSTRIA');
INSERT INTO [Stati] ([Codice],[Descrizione]) VALUES ('BE','BELGIO');
INSERT INTO [Stati] ([Codice],[Descrizione]) VALUES ('BR','BRASILE');
INSERT INTO [Stati] ([Codice],[Descrizione]) VALUES ('CA','CANADA');
INSERT INTO [Stati] ([Codice],[Descrizione]) VALUES ('FR','FRANCIA');
INSERT INTO [Stati] ([Codice],[Descrizione]) VALUES ('DE','GERMANIA');
INSERT INTO [Stati] ([Codice],[Descrizione]) VALUES ('GB','REGNO UNITO');
INSERT INTO [Stati] ([Codice],[Descrizione]) VALUES ('MA','MAROCCO');
INSERT INTO [Stati] ([Codice],[Descrizione]) VALUES ('RO','ROMANIA');
INSERT INTO [Stati] ([Codice],[Descrizione]) VALUES ('ES','SPAGNA');
INSERT INTO [Stati] ([Codice],[Descrizione]) VALUES ('US','STATI UNITI');
INSERT INTO [Stati] ([Codice],[Descrizione]) VALUES ('CH','SVIZZERA');

-- Id = valore registrato del rappresentante legale; DbUpgrade porta i codici delle ultime quattro a 4-7.
INSERT INTO [TipoInQualitaDi] ([Id],[Codice],[Descrizione]) VALUES (1,'1','Genitore');
INSERT INTO [TipoInQualitaDi] ([Id],[Codice],[Descrizione]) VALUES (2,'2','Genitore unico');
INSERT INTO [TipoInQualitaDi] ([Id],[Codice],[Descrizione]) VALUES (3,'3','Genitore affidatario');
INSERT INTO [TipoInQualitaDi] ([Id],[Codice],[Descrizione]) VALUES (4,'4','Tutore');
INSERT INTO [TipoInQualitaDi] ([Id],[Codice],[Descrizione]) VALUES (5,'5','Amministratore di sostegno');
INSERT INTO [TipoInQualitaDi] ([Id],[Codice],[Descrizione]) VALUES (6,'6','Curatore');

INSERT INTO [TipoSedi] ([Id],[Codice],[Descrizione]) VALUES (1,'0700','ROMA');
INSERT INTO [TipoSedi] ([Id],[Codice],[Descrizione]) VALUES (2,'4900','MILANO');
INSERT INTO [TipoSedi] ([Id],[Codice],[Descrizione]) VALUES (3,'5100','NAPOLI');
INSERT INTO [TipoSedi] ([Id],[Codice],[Descrizione]) VALUES (4,'8100','TORINO');

-- Id = cifra della stringa in posizione 17.
INSERT INTO [TipoPensione] ([Id],[Codice],[Descrizione]) VALUES (1,'1','INVCIV');
INSERT INTO [TipoPensione] ([Id],[Codice],[Descrizione]) VALUES (2,'2','PS');
INSERT INTO [TipoPensione] ([Id],[Codice],[Descrizione]) VALUES (3,'3','AS');

-- Id = Codice = cifra della stringa in posizione 18 (3 non è un modello).
INSERT INTO [TipoModello] ([Id],[Codice],[Descrizione]) VALUES (1,'1','DICHIARAZIONE ICRIC');
INSERT INTO [TipoModello] ([Id],[Codice],[Descrizione]) VALUES (2,'2','DICHIARAZIONE ICLAV');
INSERT INTO [TipoModello] ([Id],[Codice],[Descrizione]) VALUES (4,'4','078 DICHIARAZIONE ACC AS/PS');

INSERT INTO [TipoPresentatore] ([Id],[Codice],[Descrizione]) VALUES (1,'1','Titolare');
INSERT INTO [TipoPresentatore] ([Id],[Codice],[Descrizione]) VALUES (2,'2','Rappresentante legale');
INSERT INTO [TipoPresentatore] ([Id],[Codice],[Descrizione]) VALUES (3,'3','Delegato');

INSERT INTO [TipoStatoCivile] ([Id],[Codice],[Descrizione]) VALUES (1,'1','Celibe/Nubile');
INSERT INTO [TipoStatoCivile] ([Id],[Codice],[Descrizione]) VALUES (2,'2','Coniugato/a');
INSERT INTO [TipoStatoCivile] ([Id],[Codice],[Descrizione]) VALUES (3,'3','Separato/a');
INSERT INTO [TipoStatoCivile] ([Id],[Codice],[Descrizione]) VALUES (4,'4','Divorziato/a');
INSERT INTO [TipoStatoCivile] ([Id],[Codice],[Descrizione]) VALUES (5,'5','Vedovo/a');

INSERT INTO [TipoCfPIva] ([Id],[Codice],[Descrizione]) VALUES (1,'1','Codice fiscale');
INSERT INTO [TipoCfPIva] ([Id],[Codice],[Descrizione]) VALUES (2,'2','Partita IVA');

INSERT INTO [TipoDocumento] ([Id],[Codice],[Descrizione]) VALUES (1,'1','Carta d''identità');
INSERT INTO [TipoDocumento] ([Id],[Codice],[Descrizione]) VALUES (2,'2','Passaporto');
INSERT INTO [TipoDocumento] ([Id],[Codice],[Descrizione]) VALUES (3,'3','Patente di guida');

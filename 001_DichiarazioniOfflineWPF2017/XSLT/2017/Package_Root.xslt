<?xml version="1.0" encoding="utf-8"?>
<!-- Turns the serialized Package into the transmission format of InvCiv_2017_V1.xsd:
     one Pacchetto with the supplier and one Dichiarazione for each declaration of the four models,
     which also carries the whole declaration as entered under DatiDichiarazione. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="yes" omit-xml-declaration="yes" />

  <xsl:template match="/Package">
    <Pacchetto AnnoCampagna="{AnnoCampagna}" TipoCampagna="{TipoCampagna}" Procedura="{Procedura}" Versione="{Versione}">
      <Fornitore>
        <CodFiscPIva><xsl:value-of select="Fornitore/CodFiscPIva" /></CodFiscPIva>
        <xsl:apply-templates mode="campo" select="Fornitore/UtentePeriferico" />
        <xsl:apply-templates mode="campo" select="Fornitore/Denominazione" />
        <xsl:apply-templates mode="campo" select="Fornitore/Cognome" />
        <xsl:apply-templates mode="campo" select="Fornitore/Nome" />
        <xsl:apply-templates select="Fornitore/Indirizzo" />
        <xsl:apply-templates mode="campo" select="Fornitore/Contatto/Email" />
      </Fornitore>
      <xsl:apply-templates select="DichICLAV/* | DichACC_AS_PS/* | DichICRICAccompagnamento/* | DichICRICFrequenza/*" />
    </Pacchetto>
  </xsl:template>

  <xsl:template match="DichICLAV/* | DichACC_AS_PS/* | DichICRICAccompagnamento/* | DichICRICFrequenza/*">
    <Dichiarazione Modello="{local-name()}">
      <Stringa><xsl:value-of select="Stringa/StringaValue" /></Stringa>
      <CodiceFiscale><xsl:value-of select="Anagrafica/Titolare/CodiceFiscale" /></CodiceFiscale>
      <Cognome><xsl:value-of select="Anagrafica/Titolare/Cognome" /></Cognome>
      <Nome><xsl:value-of select="Anagrafica/Titolare/Nome" /></Nome>
      <xsl:apply-templates mode="data" select="Anagrafica/Titolare/DataNascita" />
      <DataPresentazione><xsl:value-of select="substring(DataPresentazione, 1, 10)" /></DataPresentazione>
      <xsl:apply-templates mode="data" select="DataDecesso" />
      <xsl:apply-templates select="Anagrafica/Titolare/Residenza" />
      <xsl:apply-templates mode="campo" select="Contatto/Telefono" />
      <!-- Stringa stays the only element of that name in a Dichiarazione: 003 reads the key from it. -->
      <DatiDichiarazione><xsl:copy-of select="*[local-name() != 'Stringa']" /></DatiDichiarazione>
    </Dichiarazione>
  </xsl:template>

  <!-- Addresses: only the parts filled in; an empty address is left out. -->
  <xsl:template match="Indirizzo | Residenza">
    <xsl:if test="normalize-space(.)">
      <xsl:element name="{local-name()}">
        <xsl:apply-templates mode="campo" select="Via" />
        <xsl:apply-templates mode="campo" select="Cap" />
        <xsl:apply-templates mode="campo" select="StatoPVComune/CodiceStato" />
        <xsl:apply-templates mode="campo" select="StatoPVComune/Provincia" />
        <xsl:apply-templates mode="campo" select="StatoPVComune/Comune" />
        <xsl:apply-templates mode="campo" select="StatoPVComune/CittaEstero" />
      </xsl:element>
    </xsl:if>
  </xsl:template>

  <!-- A value filled in, under its own name. -->
  <xsl:template match="*" mode="campo">
    <xsl:if test="normalize-space(.)">
      <xsl:element name="{local-name()}"><xsl:value-of select="." /></xsl:element>
    </xsl:if>
  </xsl:template>

  <!-- A date filled in, the day only. -->
  <xsl:template match="*" mode="data">
    <xsl:if test="normalize-space(.)">
      <xsl:element name="{local-name()}"><xsl:value-of select="substring(., 1, 10)" /></xsl:element>
    </xsl:if>
  </xsl:template>
</xsl:stylesheet>

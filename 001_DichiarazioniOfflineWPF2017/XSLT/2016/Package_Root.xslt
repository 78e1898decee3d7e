<?xml version="1.0" encoding="utf-8"?>
<!-- Reminders (solleciti) of the year before the campaign: the same transmission format. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:include href="../2017/Package_Root.xslt" />
</xsl:stylesheet>

<?xml version="1.0" encoding="utf-8"?>
<!-- HTML view of an HL7 ClinicalDocument: header, patient, then each section's title and narrative. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:n1="urn:hl7-org:v3"
  exclude-result-prefixes="n1">
  <!-- No head element: with one, the html method declares the writer's UTF-16 while the file is saved as UTF-8. -->
  <xsl:output method="html" indent="yes"/>

  <xsl:template match="/n1:ClinicalDocument">
    <html>
      <meta charset="utf-8"/>
      <title><xsl:value-of select="n1:title"/></title>
      <body>
        <h1><xsl:value-of select="n1:title"/></h1>
        <xsl:for-each select="n1:recordTarget/n1:patientRole">
          <p>
            <b>Patient: </b><xsl:value-of select="concat(n1:patient/n1:name/n1:given, ' ', n1:patient/n1:name/n1:family)"/><br/>
            <b>Born: </b><xsl:value-of select="n1:patient/n1:birthTime/@value"/><br/>
            <b>Sex: </b><xsl:value-of select="n1:patient/n1:administrativeGenderCode/@displayName"/><br/>
            <b>Address: </b><xsl:value-of select="concat(n1:addr/n1:streetAddressLine, ', ', n1:addr/n1:city, ', ', n1:addr/n1:state, ' ', n1:addr/n1:postalCode)"/>
          </p>
        </xsl:for-each>
        <xsl:for-each select="n1:component/n1:structuredBody/n1:component/n1:section">
          <h2><xsl:value-of select="n1:title"/></h2>
          <xsl:apply-templates select="n1:text/node()"/>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>

  <!-- Narrative elements (paragraph, list, item, table...) become their HTML names. -->
  <xsl:template match="n1:paragraph"><p><xsl:apply-templates/></p></xsl:template>
  <xsl:template match="n1:list"><ul><xsl:apply-templates/></ul></xsl:template>
  <xsl:template match="n1:item"><li><xsl:apply-templates/></li></xsl:template>
  <xsl:template match="n1:*"><xsl:element name="{local-name()}"><xsl:apply-templates/></xsl:element></xsl:template>
</xsl:stylesheet>

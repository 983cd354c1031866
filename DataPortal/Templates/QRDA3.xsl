<?xml version="1.0" encoding="utf-8"?>
<!-- QRDA Category III from the serialized DataPortal.QRDAExt.QRDA: author, reporting period and the CQM counts. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns="urn:hl7-org:v3"
  xmlns:n1="urn:hl7-org:v3" xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" exclude-result-prefixes="n1">
  <xsl:output method="xml" indent="yes" omit-xml-declaration="yes"/>

  <xsl:template match="/n1:QRDA">
    <ClinicalDocument>
      <realmCode code="US"/>
      <typeId root="2.16.840.1.113883.1.3" extension="POCD_HD000040"/>
      <templateId root="2.16.840.1.113883.10.20.27.1.1"/>
      <id root="2.16.840.1.113883.19.5" extension="{n1:documentGeneratedDatetime}"/>
      <code code="55184-6" codeSystem="2.16.840.1.113883.6.1" displayName="Quality Reporting Document Architecture Calculated Summary Report"/>
      <title>QRDA Calculated Summary Report</title>
      <effectiveTime value="{n1:documentGeneratedDatetime}"/>
      <confidentialityCode code="N" codeSystem="2.16.840.1.113883.5.25"/>
      <languageCode code="en"/>
      <recordTarget><patientRole><id nullFlavor="NA"/></patientRole></recordTarget>
      <author>
        <time value="{n1:documentGeneratedDatetime}"/>
        <assignedAuthor>
          <id nullFlavor="NI"/>
          <assignedPerson><name><given><xsl:value-of select="n1:authorObj/n1:fname"/></given><family><xsl:value-of select="n1:authorObj/n1:lname"/></family></name></assignedPerson>
        </assignedAuthor>
      </author>
      <component>
        <structuredBody>
          <component>
            <section>
              <templateId root="2.16.840.1.113883.10.20.17.2.1"/>
              <code code="55187-9" codeSystem="2.16.840.1.113883.6.1" displayName="Reporting Parameters"/>
              <title>Reporting Parameters</title>
              <text><paragraph><xsl:value-of select="n1:reportingParametersObj/n1:title"/></paragraph></text>
              <entry typeCode="DRIV">
                <act classCode="ACT" moodCode="EVN">
                  <code code="252116004" codeSystem="2.16.840.1.113883.6.96" displayName="Observation Parameters"/>
                  <effectiveTime><low value="{n1:reportingParametersObj/n1:effectiveTimeLow}"/><high value="{n1:reportingParametersObj/n1:effectiveTimeHigh}"/></effectiveTime>
                </act>
              </entry>
            </section>
          </component>
          <component>
            <section>
              <templateId root="2.16.840.1.113883.10.20.27.2.1"/>
              <code code="55186-1" codeSystem="2.16.840.1.113883.6.1" displayName="Measure Section"/>
              <title>Measure Section</title>
              <text>
                <table>
                  <thead><tr><th>Measure</th><th>Count</th></tr></thead>
                  <tbody><xsl:for-each select="n1:CQMCounts/*"><tr><td><xsl:value-of select="*[local-name() = 'key']"/></td><td><xsl:value-of select="*[local-name() = 'value']"/></td></tr></xsl:for-each></tbody>
                </table>
              </text>
              <entry>
                <organizer classCode="CLUSTER" moodCode="EVN">
                  <templateId root="2.16.840.1.113883.10.20.27.3.1"/>
                  <statusCode code="completed"/>
                  <xsl:for-each select="n1:CQMCounts/*">
                    <component>
                      <observation classCode="OBS" moodCode="EVN">
                        <templateId root="2.16.840.1.113883.10.20.27.3.3"/>
                        <code code="MSRAGG" codeSystem="2.16.840.1.113883.5.4" displayName="rate aggregation"/>
                        <text><xsl:value-of select="*[local-name() = 'key']"/></text>
                        <value xsi:type="INT" value="{*[local-name() = 'value']}"/>
                        <methodCode code="COUNT" codeSystem="2.16.840.1.113883.5.84" displayName="Count"/>
                      </observation>
                    </component>
                  </xsl:for-each>
                </organizer>
              </entry>
            </section>
          </component>
        </structuredBody>
      </component>
    </ClinicalDocument>
  </xsl:template>
</xsl:stylesheet>

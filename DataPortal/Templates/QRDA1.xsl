<?xml version="1.0" encoding="utf-8"?>
<!-- QRDA Category I from the serialized DataPortal.QRDAExt.QRDA (root QRDA in urn:hl7-org:v3). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns="urn:hl7-org:v3"
  xmlns:n1="urn:hl7-org:v3" xmlns:sdtc="urn:hl7-org:sdtc" xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance"
  exclude-result-prefixes="n1">
  <xsl:output method="xml" indent="yes" omit-xml-declaration="yes"/>

  <xsl:template match="/n1:QRDA">
    <ClinicalDocument>
      <realmCode code="US"/>
      <typeId root="2.16.840.1.113883.1.3" extension="POCD_HD000040"/>
      <templateId root="2.16.840.1.113883.10.20.22.1.1"/>
      <templateId root="2.16.840.1.113883.10.20.24.1.1"/>
      <templateId root="2.16.840.1.113883.10.20.24.1.2"/>
      <id root="2.16.840.1.113883.19.5" extension="{n1:documentGeneratedDatetime}"/>
      <code code="55182-0" codeSystem="2.16.840.1.113883.6.1" displayName="Quality Measure Report"/>
      <title>QRDA Incidence Report</title>
      <effectiveTime value="{n1:documentGeneratedDatetime}"/>
      <confidentialityCode code="N" codeSystem="2.16.840.1.113883.5.25"/>
      <languageCode code="en"/>
      <xsl:for-each select="n1:patientRoleObj">
        <recordTarget>
          <patientRole>
            <id nullFlavor="NI"/>
            <addr use="HP">
              <streetAddressLine><xsl:value-of select="n1:streetAddressLine"/></streetAddressLine>
              <city><xsl:value-of select="n1:city"/></city>
              <state><xsl:value-of select="n1:state"/></state>
              <postalCode><xsl:value-of select="n1:postalCode"/></postalCode>
              <country><xsl:value-of select="n1:country"/></country>
            </addr>
            <telecom value="tel:{n1:telecom}"/>
            <patient>
              <name><given><xsl:value-of select="n1:patientGivenName"/></given><family><xsl:value-of select="n1:patientFamilyName"/></family></name>
              <administrativeGenderCode code="{n1:administrativeGenderCode}" codeSystem="2.16.840.1.113883.5.1"/>
              <birthTime value="{n1:birthTime}"/>
              <raceCode code="{n1:raceCode}" codeSystem="2.16.840.1.113883.6.238" displayName="{n1:raceCodeDisplayName}"/>
              <ethnicGroupCode code="{n1:ethnicGroupCode}" codeSystem="2.16.840.1.113883.6.238" displayName="{n1:ethnicGroupCodeDisplayName}"/>
              <languageCommunication><languageCode code="{n1:languageCommunication}"/></languageCommunication>
            </patient>
          </patientRole>
        </recordTarget>
      </xsl:for-each>
      <author>
        <time value="{n1:documentGeneratedDatetime}"/>
        <assignedAuthor>
          <id nullFlavor="NI"/>
          <assignedAuthoringDevice><softwareName><xsl:value-of select="n1:authorName"/></softwareName></assignedAuthoringDevice>
        </assignedAuthor>
      </author>
      <participant typeCode="HLD">
        <associatedEntity classCode="POLHOLD"><scopingOrganization><name><xsl:value-of select="n1:patientRoleObj/n1:insuranceProvider"/></name></scopingOrganization></associatedEntity>
      </participant>
      <component>
        <structuredBody>
          <component>
            <section>
              <templateId root="2.16.840.1.113883.10.20.24.2.2"/>
              <code code="55186-1" codeSystem="2.16.840.1.113883.6.1" displayName="Measure Section"/>
              <title>Measure Section</title>
              <text><paragraph><xsl:value-of select="n1:CQMNumber"/></paragraph></text>
              <entry>
                <organizer classCode="CLUSTER" moodCode="EVN">
                  <statusCode code="completed"/>
                  <reference typeCode="REFR"><externalDocument classCode="DOC" moodCode="EVN"><id root="2.16.840.1.113883.3.560.1" extension="{n1:CQMNumber}"/></externalDocument></reference>
                </organizer>
              </entry>
            </section>
          </component>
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
              <templateId root="2.16.840.1.113883.10.20.17.2.4"/>
              <templateId root="2.16.840.1.113883.10.20.24.2.1"/>
              <code code="55188-7" codeSystem="2.16.840.1.113883.6.1" displayName="Patient Data"/>
              <title>Patient Data</title>
              <text><list><xsl:for-each select="*/*/n1:text"><item><xsl:value-of select="."/></item></xsl:for-each></list></text>
              <xsl:apply-templates select="n1:ProblemObservationColl/* | n1:patientCharacteristicColl/* | n1:EncounterColl/* | n1:medicationOrderObjColl/*
                | n1:interventionColl/* | n1:procedureColl/* | n1:providerToProviderCommunicationColl/* | n1:diagnosticStudiesColl/*
                | n1:physicalExamFindingsColl/* | n1:riskCategoryAssessmentsColl/*"/>
            </section>
          </component>
        </structuredBody>
      </component>
    </ClinicalDocument>
  </xsl:template>

  <!-- One entry per collection item; the code is whichever code field the item has. -->
  <xsl:template match="*">
    <xsl:variable name="code" select="(n1:snowmedCode | n1:cptCodes | n1:RxNormCode | n1:loincCode | n1:loincCodes)[1]"/>
    <xsl:variable name="system">
      <xsl:choose>
        <xsl:when test="string(n1:codeSystem)"><xsl:value-of select="n1:codeSystem"/></xsl:when>
        <xsl:when test="n1:cptCodes">2.16.840.1.113883.6.12</xsl:when>
        <xsl:when test="n1:loincCodes">2.16.840.1.113883.6.1</xsl:when>
      </xsl:choose>
    </xsl:variable>
    <xsl:variable name="kind">
      <xsl:choose>
        <xsl:when test="self::n1:Encounter">encounter</xsl:when>
        <xsl:when test="self::n1:MedicationOrder">substanceAdministration</xsl:when>
        <xsl:when test="self::n1:Procedure">procedure</xsl:when>
        <xsl:when test="self::n1:Intervention or self::n1:ProviderToProviderCommunication">act</xsl:when>
        <xsl:otherwise>observation</xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <entry>
      <xsl:element name="{$kind}">
        <xsl:attribute name="classCode">
          <xsl:choose>
            <xsl:when test="$kind = 'encounter'">ENC</xsl:when>
            <xsl:when test="$kind = 'substanceAdministration'">SBADM</xsl:when>
            <xsl:when test="$kind = 'procedure'">PROC</xsl:when>
            <xsl:when test="$kind = 'act'">ACT</xsl:when>
            <xsl:otherwise>OBS</xsl:otherwise>
          </xsl:choose>
        </xsl:attribute>
        <xsl:attribute name="moodCode"><xsl:choose><xsl:when test="$kind = 'substanceAdministration'">RQO</xsl:when><xsl:otherwise>EVN</xsl:otherwise></xsl:choose></xsl:attribute>
        <id root="2.16.840.1.113883.19.5" extension="{generate-id()}"/>
        <xsl:choose>
          <xsl:when test="$kind = 'substanceAdministration'">
            <text><xsl:value-of select="n1:text"/></text>
            <statusCode code="{n1:statusCode}"/>
            <effectiveTime xsi:type="IVL_TS"><low value="{n1:effectiveTimeLow}"/><high value="{n1:effectiveTimeHigh}"/></effectiveTime>
            <consumable><manufacturedProduct classCode="MANU"><manufacturedMaterial>
              <code code="{$code}" codeSystem="{$system}" sdtc:valueSet="{n1:valueSet}"/>
            </manufacturedMaterial></manufacturedProduct></consumable>
          </xsl:when>
          <xsl:when test="self::n1:ProblemObservation or self::n1:PatientCharacteristic">
            <code code="282291009" codeSystem="2.16.840.1.113883.6.96" displayName="diagnosis"/>
            <text><xsl:value-of select="n1:text"/></text>
            <statusCode code="{n1:statusCode}"/>
            <effectiveTime><low value="{n1:effectiveTimeLow}"/><high value="{n1:effectiveTimeHigh}"/></effectiveTime>
            <value xsi:type="CD" code="{$code}" codeSystem="{$system}" sdtc:valueSet="{n1:valueSet}"/>
            <xsl:if test="string(n1:displayNameActiveStatus)">
              <entryRelationship typeCode="REFR">
                <observation classCode="OBS" moodCode="EVN">
                  <code code="33999-4" codeSystem="2.16.840.1.113883.6.1" displayName="status"/>
                  <value xsi:type="CD" code="55561003" codeSystem="2.16.840.1.113883.6.96" displayName="{n1:displayNameActiveStatus}"/>
                </observation>
              </entryRelationship>
            </xsl:if>
          </xsl:when>
          <xsl:otherwise>
            <code code="{$code}" codeSystem="{$system}" sdtc:valueSet="{n1:valueSet}"/>
            <text><xsl:value-of select="n1:text"/></text>
            <statusCode code="{n1:statusCode}"/>
            <effectiveTime><low value="{n1:effectiveTimeLow}"/><high value="{n1:effectiveTimeHigh}"/></effectiveTime>
            <xsl:if test="string(n1:value)">
              <value xsi:type="PQ" value="{n1:value}" unit="{n1:unit}"/>
            </xsl:if>
          </xsl:otherwise>
        </xsl:choose>
      </xsl:element>
    </entry>
  </xsl:template>
</xsl:stylesheet>

<?xml version="1.0" encoding="utf-8"?>
<!-- C-CDA from the serialized DataPortal.CCDAExt.CCDA (root CCDA, no namespace): an HL7 ClinicalDocument. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns="urn:hl7-org:v3"
  xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance">
  <xsl:output method="xml" indent="yes" omit-xml-declaration="yes"/>

  <xsl:variable name="loinc">2.16.840.1.113883.6.1</xsl:variable>
  <xsl:variable name="snomed">2.16.840.1.113883.6.96</xsl:variable>

  <xsl:template match="/CCDA">
    <ClinicalDocument>
      <realmCode code="US"/>
      <typeId root="2.16.840.1.113883.1.3" extension="POCD_HD000040"/>
      <templateId root="2.16.840.1.113883.10.20.22.1.1"/>
      <templateId root="2.16.840.1.113883.10.20.22.1.2"/>
      <id root="2.16.840.1.113883.19.5" extension="{CCDAEffectiveTimeValue}"/>
      <code code="{CCDACode}" codeSystem="{$loinc}" codeSystemName="LOINC" displayName="{CCDADisplayName}"/>
      <title><xsl:value-of select="CCDADisplayName"/></title>
      <effectiveTime value="{CCDAEffectiveTimeValue}"/>
      <confidentialityCode code="N" codeSystem="2.16.840.1.113883.5.25"/>
      <languageCode code="en-US"/>
      <xsl:apply-templates select="patientRoleObj"/>
      <author>
        <time value="{CCDAEffectiveTimeValue}"/>
        <assignedAuthor>
          <id nullFlavor="NI"/>
          <xsl:apply-templates select="PrimaryProviderObj" mode="person"/>
        </assignedAuthor>
      </author>
      <custodian>
        <assignedCustodian>
          <representedCustodianOrganization>
            <id nullFlavor="NI"/>
            <name><xsl:value-of select="FacilityAddressObj/name"/></name>
            <xsl:apply-templates select="FacilityAddressObj" mode="addr"/>
          </representedCustodianOrganization>
        </assignedCustodian>
      </custodian>
      <documentationOf>
        <serviceEvent classCode="PCPR">
          <effectiveTime><low value="{CCDAEffectiveTimeValue}"/></effectiveTime>
          <xsl:for-each select="careTeamObj/AssignedPerson">
            <performer typeCode="PRF">
              <time value="{visitDate}"/>
              <assignedEntity>
                <id nullFlavor="NI"/>
                <xsl:apply-templates select="." mode="person"/>
              </assignedEntity>
            </performer>
          </xsl:for-each>
        </serviceEvent>
      </documentationOf>
      <component>
        <structuredBody>
          <xsl:if test="string(Chiefcomplaint)">
            <xsl:call-template name="section">
              <xsl:with-param name="code">10154-3</xsl:with-param>
              <xsl:with-param name="title">Chief Complaint</xsl:with-param>
              <xsl:with-param name="text"><paragraph><xsl:value-of select="Chiefcomplaint"/></paragraph></xsl:with-param>
            </xsl:call-template>
          </xsl:if>
          <xsl:apply-templates select="allergyListObj | medicationListObj | problemListObj | procedureListObj | resultListObj
            | encounterListObj | encounterDiagnosisListObj | vitalSignListObj | socialHistoryListObj | immunizationListObj
            | carePlanListObj | instructionListObj | FunctionalStatusListObj | ReferralListObj | medicationAdministedListObj"/>
        </structuredBody>
      </component>
    </ClinicalDocument>
  </xsl:template>

  <xsl:template match="patientRoleObj">
    <recordTarget>
      <patientRole>
        <id root="2.16.840.1.113883.19.5" extension="{mrn}"/>
        <xsl:apply-templates select="patientAddress" mode="addr"/>
        <patient>
          <name use="L"><given><xsl:value-of select="patientGivenName"/></given><family><xsl:value-of select="patientFamilyName"/></family></name>
          <administrativeGenderCode code="{administrativeGenderCode}" codeSystem="2.16.840.1.113883.5.1" displayName="{administrativeGenderDisplayName}"/>
          <birthTime value="{birthTime}"/>
          <maritalStatusCode code="{maritalStatusCode}" codeSystem="2.16.840.1.113883.5.2" displayName="{maritalStatusDisplayName}"/>
          <raceCode code="{raceCode}" codeSystem="2.16.840.1.113883.6.238" displayName="{raceCodeDisplayName}"/>
          <ethnicGroupCode code="{ethnicGroupCode}" codeSystem="2.16.840.1.113883.6.238" displayName="{ethnicGroupCodeDisplayName}"/>
          <languageCommunication>
            <languageCode code="{languageCommunication}"/>
            <modeCode code="{languageCommunicationModeCodeCode}" codeSystem="2.16.840.1.113883.5.60" displayName="{languageCommunicationModeCodeDisplayName}"/>
            <preferenceInd value="{languageCommunicationPreferenceInd}"/>
          </languageCommunication>
        </patient>
      </patientRole>
    </recordTarget>
  </xsl:template>

  <xsl:template match="*" mode="addr">
    <addr use="HP">
      <streetAddressLine><xsl:value-of select="streetAddressLine"/></streetAddressLine>
      <city><xsl:value-of select="city"/></city>
      <state><xsl:value-of select="state"/></state>
      <postalCode><xsl:value-of select="postalCode"/></postalCode>
      <country><xsl:value-of select="country"/></country>
    </addr>
    <telecom value="tel:{phone}"/>
  </xsl:template>

  <xsl:template match="*" mode="person">
    <xsl:if test="string(streetAddressLine)">
      <xsl:apply-templates select="." mode="addr"/>
    </xsl:if>
    <xsl:if test="not(string(streetAddressLine))">
      <telecom value="tel:{phone}"/>
    </xsl:if>
    <assignedPerson>
      <name><prefix><xsl:value-of select="prefix"/></prefix><given><xsl:value-of select="givenName"/></given><family><xsl:value-of select="familyName"/></family></name>
    </assignedPerson>
  </xsl:template>

  <!-- One section: LOINC section code, title, narrative and entries. -->
  <xsl:template name="section">
    <xsl:param name="code"/>
    <xsl:param name="title"/>
    <xsl:param name="text"/>
    <xsl:param name="entries"/>
    <component>
      <section>
        <code code="{$code}" codeSystem="{$loinc}" codeSystemName="LOINC" displayName="{$title}"/>
        <title><xsl:value-of select="$title"/></title>
        <text><xsl:copy-of select="$text"/></text>
        <xsl:copy-of select="$entries"/>
      </section>
    </component>
  </xsl:template>

  <!-- A coded observation entry. -->
  <xsl:template name="obs">
    <xsl:param name="code"/>
    <xsl:param name="system"/>
    <xsl:param name="name"/>
    <xsl:param name="status">completed</xsl:param>
    <xsl:param name="low"/>
    <xsl:param name="high"/>
    <xsl:param name="value"/>
    <xsl:param name="unit"/>
    <entry>
      <observation classCode="OBS" moodCode="EVN">
        <code code="{$code}" codeSystem="{$system}" displayName="{$name}"/>
        <statusCode code="{$status}"/>
        <effectiveTime><low value="{$low}"/><high value="{$high}"/></effectiveTime>
        <xsl:if test="string($value)">
          <value xsi:type="PQ" value="{$value}" unit="{$unit}"/>
        </xsl:if>
      </observation>
    </entry>
  </xsl:template>

  <xsl:template match="problemListObj">
    <xsl:call-template name="section">
      <xsl:with-param name="code">11450-4</xsl:with-param>
      <xsl:with-param name="title">Problems</xsl:with-param>
      <xsl:with-param name="text"><list><xsl:for-each select="Problem"><item><xsl:value-of select="concat(problemNameDisplayName, ' (', problemNameCode, ') ', status)"/></item></xsl:for-each></list></xsl:with-param>
      <xsl:with-param name="entries">
        <xsl:for-each select="Problem">
          <entry>
            <act classCode="ACT" moodCode="EVN">
              <templateId root="2.16.840.1.113883.10.20.22.4.3"/>
              <code code="CONC" codeSystem="2.16.840.1.113883.5.6"/>
              <statusCode code="{problemStatus}"/>
              <effectiveTime><low value="{topLevelEffectiveTimeLow}"/><high value="{topLevelEffectiveTimeHigh}"/></effectiveTime>
              <entryRelationship typeCode="SUBJ">
                <observation classCode="OBS" moodCode="EVN">
                  <templateId root="2.16.840.1.113883.10.20.22.4.4"/>
                  <code code="55607006" codeSystem="{$snomed}" displayName="Problem"/>
                  <statusCode code="completed"/>
                  <value xsi:type="CD" code="{problemNameCode}" codeSystem="{$snomed}" displayName="{problemNameDisplayName}"/>
                  <entryRelationship typeCode="SUBJ" inversionInd="true">
                    <observation classCode="OBS" moodCode="EVN">
                      <code code="445518008" codeSystem="{$snomed}" displayName="Age At Onset"/>
                      <value xsi:type="PQ" value="{ageAtOnset}" unit="a"/>
                    </observation>
                  </entryRelationship>
                  <entryRelationship typeCode="REFR">
                    <observation classCode="OBS" moodCode="EVN">
                      <code code="33999-4" codeSystem="{$loinc}" displayName="Status"/>
                      <value xsi:type="CD" code="55561003" codeSystem="{$snomed}" displayName="{problemStatusTemplateCodeDisplayName}"/>
                    </observation>
                  </entryRelationship>
                </observation>
              </entryRelationship>
            </act>
          </entry>
        </xsl:for-each>
      </xsl:with-param>
    </xsl:call-template>
  </xsl:template>

  <xsl:template match="vitalSignListObj">
    <xsl:call-template name="section">
      <xsl:with-param name="code">8716-3</xsl:with-param>
      <xsl:with-param name="title">Vital Signs</xsl:with-param>
      <xsl:with-param name="text"><list><xsl:for-each select="VitalSign/Observation/VitalSignObs"><item><xsl:value-of select="concat(effectiveTime, ' ', codeDisplayName, ': ', valueValue, ' ', valueUnit)"/></item></xsl:for-each></list></xsl:with-param>
      <xsl:with-param name="entries">
        <xsl:for-each select="VitalSign">
          <entry>
            <organizer classCode="CLUSTER" moodCode="EVN">
              <templateId root="2.16.840.1.113883.10.20.22.4.26"/>
              <code code="46680005" codeSystem="{$snomed}" displayName="Vital signs"/>
              <statusCode code="completed"/>
              <effectiveTime><low value="{effectiveTimeLow}"/><high value="{effectiveTimeHigh}"/></effectiveTime>
              <xsl:for-each select="Observation/VitalSignObs">
                <component>
                  <observation classCode="OBS" moodCode="EVN">
                    <templateId root="2.16.840.1.113883.10.20.22.4.27"/>
                    <code code="{codeCode}" codeSystem="{$loinc}" displayName="{codeDisplayName}"/>
                    <statusCode code="{status}"/>
                    <effectiveTime value="{effectiveTime}"/>
                    <value xsi:type="PQ" value="{valueValue}" unit="{valueUnit}"/>
                  </observation>
                </component>
              </xsl:for-each>
            </organizer>
          </entry>
        </xsl:for-each>
      </xsl:with-param>
    </xsl:call-template>
  </xsl:template>

  <xsl:template match="resultListObj">
    <xsl:call-template name="section">
      <xsl:with-param name="code">30954-2</xsl:with-param>
      <xsl:with-param name="title">Results</xsl:with-param>
      <xsl:with-param name="text"><list><xsl:for-each select="Result/resultObs/ResultObs"><item><xsl:value-of select="concat(effectiveTime, ' ', ../../codeDisplayName, ' ', codeDisplayName, ': ', valueValue, ' ', valueUnit)"/></item></xsl:for-each></list></xsl:with-param>
      <xsl:with-param name="entries">
        <xsl:for-each select="Result/resultObs/ResultObs">
          <xsl:call-template name="obs">
            <xsl:with-param name="code" select="codeCode"/>
            <xsl:with-param name="system" select="$loinc"/>
            <xsl:with-param name="name" select="../../codeDisplayName"/>
            <xsl:with-param name="low" select="effectiveTime"/>
            <xsl:with-param name="high" select="effectiveTime"/>
            <xsl:with-param name="value" select="valueValue"/>
            <xsl:with-param name="unit" select="valueUnit"/>
          </xsl:call-template>
        </xsl:for-each>
      </xsl:with-param>
    </xsl:call-template>
  </xsl:template>

  <xsl:template match="encounterListObj">
    <xsl:call-template name="section">
      <xsl:with-param name="code">46240-8</xsl:with-param>
      <xsl:with-param name="title">Encounters</xsl:with-param>
      <xsl:with-param name="text"><list><xsl:for-each select="Encounter"><item><xsl:value-of select="concat(effectiveTimeLow, ' ', text, ', ', encounterlocation, ', ', provider/assignedEntityObj/assignedPersonObj/prefix, ' ', provider/assignedEntityObj/assignedPersonObj/givenName, ' ', provider/assignedEntityObj/assignedPersonObj/familyName)"/></item></xsl:for-each></list></xsl:with-param>
      <xsl:with-param name="entries">
        <xsl:for-each select="Encounter">
          <entry>
            <encounter classCode="ENC" moodCode="EVN">
              <code code="{cptCodes}" codeSystem="2.16.840.1.113883.6.12" displayName="{text}"/>
              <effectiveTime><low value="{effectiveTimeLow}"/><high value="{effectiveTimeHigh}"/></effectiveTime>
              <performer>
                <assignedEntity>
                  <id nullFlavor="NI"/>
                  <xsl:apply-templates select="provider/assignedEntityObj/assignedPersonObj" mode="person"/>
                </assignedEntity>
              </performer>
              <participant typeCode="LOC">
                <participantRole classCode="SDLOC">
                  <xsl:apply-templates select="encounteraddress" mode="addr"/>
                  <playingEntity classCode="PLC"><name><xsl:value-of select="encounterlocation"/></name></playingEntity>
                </participantRole>
              </participant>
            </encounter>
          </entry>
        </xsl:for-each>
      </xsl:with-param>
    </xsl:call-template>
  </xsl:template>

  <xsl:template match="encounterDiagnosisListObj">
    <xsl:call-template name="section">
      <xsl:with-param name="code">29548-5</xsl:with-param>
      <xsl:with-param name="title">Encounter Diagnosis</xsl:with-param>
      <xsl:with-param name="text"><list><xsl:for-each select="EncounterDiagnosis"><item><xsl:value-of select="concat(effectiveTime, ' ', valueDisplayName, ' (', valueCode, ') ', performer)"/></item></xsl:for-each></list></xsl:with-param>
      <xsl:with-param name="entries">
        <xsl:for-each select="EncounterDiagnosis">
          <entry>
            <observation classCode="OBS" moodCode="EVN">
              <code code="29308-4" codeSystem="{$loinc}" displayName="Diagnosis"/>
              <statusCode code="completed"/>
              <effectiveTime value="{effectiveTime}"/>
              <value xsi:type="CD" code="{valueCode}" displayName="{valueDisplayName}"/>
            </observation>
          </entry>
        </xsl:for-each>
      </xsl:with-param>
    </xsl:call-template>
  </xsl:template>

  <xsl:template match="socialHistoryListObj">
    <xsl:call-template name="section">
      <xsl:with-param name="code">29762-2</xsl:with-param>
      <xsl:with-param name="title">Social History</xsl:with-param>
      <xsl:with-param name="text"><list><xsl:for-each select="SocialHistory"><item><xsl:value-of select="concat(valueDisplayName, ' ', effectiveTimeLow, ' - ', effectiveTimeHigh)"/></item></xsl:for-each></list></xsl:with-param>
      <xsl:with-param name="entries">
        <xsl:for-each select="SocialHistory">
          <entry>
            <observation classCode="OBS" moodCode="EVN">
              <code code="72166-2" codeSystem="{$loinc}" displayName="Tobacco smoking status"/>
              <statusCode code="completed"/>
              <effectiveTime><low value="{effectiveTimeLow}"/><high value="{effectiveTimeHigh}"/></effectiveTime>
              <value xsi:type="CD" code="{valueCode}" codeSystem="{$snomed}" displayName="{valueDisplayName}"/>
            </observation>
          </entry>
        </xsl:for-each>
      </xsl:with-param>
    </xsl:call-template>
  </xsl:template>

  <xsl:template match="procedureListObj">
    <xsl:call-template name="section">
      <xsl:with-param name="code">47519-4</xsl:with-param>
      <xsl:with-param name="title">Procedures</xsl:with-param>
      <xsl:with-param name="text"><list><xsl:for-each select="Procedure"><item><xsl:value-of select="concat(effectiveTimeHigh, ' ', codeDisplayName, ' ', targetSiteCodeDisplayName, ' (', codeCode, ')')"/></item></xsl:for-each></list></xsl:with-param>
      <xsl:with-param name="entries">
        <xsl:for-each select="Procedure">
          <entry>
            <procedure classCode="PROC" moodCode="EVN">
              <code code="{codeCode}" displayName="{codeDisplayName}"/>
              <statusCode code="{status}"/>
              <effectiveTime><low value="{effectiveTimeLow}"/><high value="{effectiveTimeHigh}"/></effectiveTime>
              <targetSiteCode code="{targetSiteCodeCode}" displayName="{targetSiteCodeDisplayName}"/>
            </procedure>
          </entry>
        </xsl:for-each>
      </xsl:with-param>
    </xsl:call-template>
  </xsl:template>

  <xsl:template match="carePlanListObj | instructionListObj">
    <xsl:call-template name="section">
      <xsl:with-param name="code"><xsl:choose><xsl:when test="self::carePlanListObj">18776-5</xsl:when><xsl:otherwise>69730-0</xsl:otherwise></xsl:choose></xsl:with-param>
      <xsl:with-param name="title"><xsl:choose><xsl:when test="self::carePlanListObj">Plan of Care</xsl:when><xsl:otherwise>Instructions</xsl:otherwise></xsl:choose></xsl:with-param>
      <xsl:with-param name="text"><list><xsl:for-each select="*"><item><xsl:value-of select="text"/></item></xsl:for-each></list></xsl:with-param>
      <xsl:with-param name="entries">
        <xsl:for-each select="*">
          <entry>
            <act classCode="ACT" moodCode="INT">
              <code code="{codeCode}" codeSystem="{$snomed}" displayName="{codeDisplayName}"/>
              <text><xsl:value-of select="text"/></text>
              <statusCode code="{status}"/>
            </act>
          </entry>
        </xsl:for-each>
      </xsl:with-param>
    </xsl:call-template>
  </xsl:template>

  <xsl:template match="medicationListObj | medicationAdministedListObj">
    <xsl:call-template name="section">
      <xsl:with-param name="code"><xsl:choose><xsl:when test="self::medicationListObj">10160-0</xsl:when><xsl:otherwise>29549-3</xsl:otherwise></xsl:choose></xsl:with-param>
      <xsl:with-param name="title"><xsl:choose><xsl:when test="self::medicationListObj">Medications</xsl:when><xsl:otherwise>Medications Administered</xsl:otherwise></xsl:choose></xsl:with-param>
      <xsl:with-param name="text"><list><xsl:for-each select="Medication"><item><xsl:value-of select="concat(effectiveTimeHigh, ' ', manufacturedMaterialObj/manufacturedMaterialDisplayName, ' (RxNorm ', manufacturedMaterialObj/manufacturedMaterialTranslationCode, ') ', effectiveTimePeriodValue)"/></item></xsl:for-each></list></xsl:with-param>
      <xsl:with-param name="entries">
        <xsl:for-each select="Medication">
          <entry>
            <substanceAdministration classCode="SBADM" moodCode="EVN">
              <statusCode code="{status}"/>
              <effectiveTime xsi:type="IVL_TS"><high value="{effectiveTimeHigh}"/></effectiveTime>
              <consumable>
                <manufacturedProduct classCode="MANU">
                  <manufacturedMaterial>
                    <code code="{manufacturedMaterialObj/manufacturedMaterialTranslationCode}" codeSystem="2.16.840.1.113883.6.88" displayName="{manufacturedMaterialObj/manufacturedMaterialDisplayName}"/>
                  </manufacturedMaterial>
                </manufacturedProduct>
              </consumable>
            </substanceAdministration>
          </entry>
        </xsl:for-each>
      </xsl:with-param>
    </xsl:call-template>
  </xsl:template>

  <xsl:template match="immunizationListObj">
    <xsl:call-template name="section">
      <xsl:with-param name="code">11369-6</xsl:with-param>
      <xsl:with-param name="title">Immunizations</xsl:with-param>
      <xsl:with-param name="text"><list><xsl:for-each select="Immunization"><item><xsl:value-of select="concat(effectiveTimeLow, ' ', manufacturedMaterialObj/manufacturedMaterialTranslationDisplayName, ' (', manufacturedMaterialObj/manufacturedMaterialTranslationCode, ') ', doseQuantityValue, ' ', doseQuantityUnit, ' ', routeCodeDisplayName)"/></item></xsl:for-each></list></xsl:with-param>
      <xsl:with-param name="entries">
        <xsl:for-each select="Immunization">
          <entry>
            <substanceAdministration classCode="SBADM" moodCode="EVN" negationInd="false">
              <statusCode code="{status}"/>
              <effectiveTime value="{effectiveTimeLow}"/>
              <routeCode code="{routeCodeCode}" codeSystem="2.16.840.1.113883.3.26.1.1" displayName="{routeCodeDisplayName}"/>
              <doseQuantity value="{doseQuantityValue}" unit="{doseQuantityUnit}"/>
              <consumable>
                <manufacturedProduct classCode="MANU">
                  <manufacturedMaterial>
                    <code code="{manufacturedMaterialObj/manufacturedMaterialTranslationCode}" codeSystem="2.16.840.1.113883.12.292" displayName="{manufacturedMaterialObj/manufacturedMaterialTranslationDisplayName}"/>
                  </manufacturedMaterial>
                  <manufacturerOrganization><name><xsl:value-of select="manufacturedMaterialObj/manufacturedMaterialDisplayName"/></name></manufacturerOrganization>
                </manufacturedProduct>
              </consumable>
            </substanceAdministration>
          </entry>
        </xsl:for-each>
      </xsl:with-param>
    </xsl:call-template>
  </xsl:template>

  <xsl:template match="allergyListObj">
    <xsl:call-template name="section">
      <xsl:with-param name="code">48765-2</xsl:with-param>
      <xsl:with-param name="title">Allergies</xsl:with-param>
      <xsl:with-param name="text"><list><xsl:for-each select="Allergy"><item><xsl:value-of select="concat(participantDisplayName, ' (', participantCode, '): ', reactionValueDisplayName, ', ', allergyStatusValueDisplayName)"/></item></xsl:for-each></list></xsl:with-param>
      <xsl:with-param name="entries">
        <xsl:for-each select="Allergy">
          <entry>
            <observation classCode="OBS" moodCode="EVN">
              <code code="ASSERTION" codeSystem="2.16.840.1.113883.5.4"/>
              <statusCode code="completed"/>
              <effectiveTime><low value="{effectiveTimeLow}"/><high value="{effectiveTimeHigh}"/></effectiveTime>
              <value xsi:type="CD" code="419511003" codeSystem="{$snomed}" displayName="Propensity to adverse reaction to drug"/>
              <participant typeCode="CSM">
                <participantRole classCode="MANU">
                  <playingEntity classCode="MMAT">
                    <code code="{participantCode}" displayName="{participantDisplayName}"/>
                  </playingEntity>
                </participantRole>
              </participant>
              <entryRelationship typeCode="MFST" inversionInd="true">
                <observation classCode="OBS" moodCode="EVN">
                  <code code="ASSERTION" codeSystem="2.16.840.1.113883.5.4"/>
                  <text><xsl:value-of select="reactionValueDisplayName"/></text>
                  <effectiveTime><low value="{reactionEffectiveTimeLow}"/><high value="{reactionEffectiveTimeHigh}"/></effectiveTime>
                </observation>
              </entryRelationship>
            </observation>
          </entry>
        </xsl:for-each>
      </xsl:with-param>
    </xsl:call-template>
  </xsl:template>

  <xsl:template match="FunctionalStatusListObj">
    <xsl:call-template name="section">
      <xsl:with-param name="code">47420-5</xsl:with-param>
      <xsl:with-param name="title">Functional Status</xsl:with-param>
      <xsl:with-param name="text"><list><xsl:for-each select="FunctionalStatus"><item><xsl:value-of select="concat(effectiveTime, ' ', Text)"/></item></xsl:for-each></list></xsl:with-param>
    </xsl:call-template>
  </xsl:template>

  <xsl:template match="ReferralListObj">
    <xsl:call-template name="section">
      <xsl:with-param name="code">42349-1</xsl:with-param>
      <xsl:with-param name="title">Reason for Referral</xsl:with-param>
      <xsl:with-param name="text"><list><xsl:for-each select="Referral"><item><xsl:value-of select="concat(effectiveTime, ' ', Reason, ' ', Details)"/></item></xsl:for-each></list></xsl:with-param>
    </xsl:call-template>
  </xsl:template>
</xsl:stylesheet>

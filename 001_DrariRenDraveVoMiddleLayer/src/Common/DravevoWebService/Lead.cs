namespace DrariRen.DraveVo.MiddleLayer.Common.DravevoWebService {
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:sobject.enterprise.soap.sforce.com")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class Lead : sObject {
        private string accept_Disclaimer__cField;

        private string account__cField;

        private Account account__rField;

        private QueryResult activityHistoriesField;

        private System.Nullable<double> annualRevenueField;

        private bool annualRevenueFieldSpecified;

        private QueryResult attachmentsField;

        private System.Nullable<bool> autoGenerateTrial__cField;

        private bool autoGenerateTrial__cFieldSpecified;

        private Campaign campaignField;

        private QueryResult campaignMembersField;

        private string cityField;

        private string companyField;

        private string competition__cField;

        private System.Nullable<bool> competitive_Deal__cField;

        private bool competitive_Deal__cFieldSpecified;

        private string contact_City__cField;

        private string contact_Company__cField;

        private string contact_Country__cField;

        private string contact_Email__cField;

        private string contact_Name__cField;

        private string contact_Phone__cField;

        private string contact_Postal_Code__cField;

        private string contact_State_Province__cField;

        private string contact_Title__cField;

        private Account convertedAccountField;

        private string convertedAccountIdField;

        private Contact convertedContactField;

        private string convertedContactIdField;

        private System.Nullable<System.DateTime> convertedDateField;

        private bool convertedDateFieldSpecified;

        private Opportunity convertedOpportunityField;

        private string convertedOpportunityIdField;

        private System.Nullable<bool> copy_End_Cust_Email__cField;

        private bool copy_End_Cust_Email__cFieldSpecified;

        private string countryField;

        private User createdByField;

        private string createdByIdField;

        private System.Nullable<System.DateTime> createdDateField;

        private bool createdDateFieldSpecified;

        private string currencyIsoCodeField;

        private System.Nullable<double> days_Left_Until_Expiry__cField;

        private bool days_Left_Until_Expiry__cFieldSpecified;

        private System.Nullable<System.DateTime> deal_Approved_Date__cField;

        private bool deal_Approved_Date__cFieldSpecified;

        private System.Nullable<bool> deal_Forward__cField;

        private bool deal_Forward__cFieldSpecified;

        private string deal_Source__cField;

        private string decision_Role__cField;

        private string descriptionField;

        private string distributor__cField;

        private string emailField;

        private System.Nullable<System.DateTime> emailBouncedDateField;

        private bool emailBouncedDateFieldSpecified;

        private string emailBouncedReasonField;

        private QueryResult emailStatusesField;

        private System.Nullable<bool> email_New_Owner__cField;

        private bool email_New_Owner__cFieldSpecified;

        private System.Nullable<System.DateTime> estimated_Close_Date__cField;

        private bool estimated_Close_Date__cFieldSpecified;

        private QueryResult eventsField;

        private string firstNameField;

        private System.Nullable<bool> hasOptedOutOfEmailField;

        private bool hasOptedOutOfEmailFieldSpecified;

        private QueryResult historiesField;

        private string industryField;

        private string interested_in__cField;

        private System.Nullable<bool> isConvertedField;

        private bool isConvertedFieldSpecified;

        private System.Nullable<bool> isDeletedField;

        private bool isDeletedFieldSpecified;

        private System.Nullable<bool> isUnreadByOwnerField;

        private bool isUnreadByOwnerFieldSpecified;

        private System.Nullable<System.DateTime> lastActivityDateField;

        private bool lastActivityDateFieldSpecified;

        private User lastModifiedByField;

        private string lastModifiedByIdField;

        private System.Nullable<System.DateTime> lastModifiedDateField;

        private bool lastModifiedDateFieldSpecified;

        private string lastNameField;

        private string leadSourceField;

        private System.Nullable<double> lead_Age__cField;

        private bool lead_Age__cFieldSpecified;

        private Lead masterRecordField;

        private string masterRecordIdField;

        private string nameField;

        private string next_Action__cField;

        private QueryResult notesField;

        private QueryResult notesAndAttachmentsField;

        private System.Nullable<int> numberOfEmployeesField;

        private bool numberOfEmployeesFieldSpecified;

        private System.Nullable<double> number_of_Licences__cField;

        private bool number_of_Licences__cFieldSpecified;

        private QueryResult openActivitiesField;

        private Name ownerField;

        private string ownerIdField;

        private string p013_Digital_4_6_sheets__cField;

        private string p01_End_User__cField;

        private string p02_Reseller_UK_RGB_Lead__cField;

        private string p03_Reseller_Worldwide__cField;

        private string p04_Distributor_Worldwide__cField;

        private string p05_Strategic_Partner__cField;

        private string p06_All_in_Ones__cField;

        private string p07_Video_Wall__cField;

        private string p08_Send_Pricing__cField;

        private string p09_Xscale_Products__cField;

        private string p10_dravevo__cField;

        private string p11_dravevo_demo__cField;

        private string p12_Live_Project__cField;

        private string p14_Suppliers__cField;

        private string p15_Touch_Screen__cField;

        private string p16_Player_HD__cField;

        private string phoneField;

        private string postalCodeField;

        private QueryResult processInstancesField;

        private QueryResult processStepsField;

        private string product__cField;

        private System.Nullable<double> project_Budget_Amount__cField;

        private bool project_Budget_Amount__cFieldSpecified;

        private System.Nullable<bool> project_Budgeted__cField;

        private bool project_Budgeted__cFieldSpecified;

        private string project_Description__cField;

        private string project_Name__cField;

        private string quantity__cField;

        private string ratingField;

        private RecordType recordTypeField;

        private string recordTypeIdField;

        private System.Nullable<System.DateTime> registration_Expiration__cField;

        private bool registration_Expiration__cFieldSpecified;

        private string reseller_Company_Name__cField;

        private string reseller_Email__cField;

        private string reseller_First_Name__cField;

        private string reseller_Last_Name__cField;

        private string reseller_Phone__cField;

        private string salutationField;

        private QueryResult sharesField;

        private string stateField;

        private string statusField;

        private string streetField;

        private System.Nullable<System.DateTime> systemModstampField;

        private bool systemModstampFieldSpecified;

        private QueryResult tasksField;

        private string timescale__cField;

        private string titleField;

        private string trial_Network_Request__cField;

        private string view_Guidelines__cField;

        private string websiteField;

        private string partner__cField;

        private System.Nullable<bool> dravevo_User__cField;

        private bool dravevo_User__cFieldSpecified;

        private System.Nullable<double> unitofwork__cField;

        private bool unitofwork__cFieldSpecified;

        private QueryResult vr__VR_Email_History_Lead__rField;

        private string website__cField;

        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Accept_Disclaimer__c {
            get {
                return this.accept_Disclaimer__cField;
            }
            set {
                this.accept_Disclaimer__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Account__c {
            get {
                return this.account__cField;
            }
            set {
                this.account__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Account Account__r {
            get {
                return this.account__rField;
            }
            set {
                this.account__rField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public QueryResult ActivityHistories {
            get {
                return this.activityHistoriesField;
            }
            set {
                this.activityHistoriesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<double> AnnualRevenue {
            get {
                return this.annualRevenueField;
            }
            set {
                this.annualRevenueField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AnnualRevenueSpecified {
            get {
                return this.annualRevenueFieldSpecified;
            }
            set {
                this.annualRevenueFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public QueryResult Attachments {
            get {
                return this.attachmentsField;
            }
            set {
                this.attachmentsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<bool> AutoGenerateTrial__c {
            get {
                return this.autoGenerateTrial__cField;
            }
            set {
                this.autoGenerateTrial__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AutoGenerateTrial__cSpecified {
            get {
                return this.autoGenerateTrial__cFieldSpecified;
            }
            set {
                this.autoGenerateTrial__cFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Campaign Campaign {
            get {
                return this.campaignField;
            }
            set {
                this.campaignField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public QueryResult CampaignMembers {
            get {
                return this.campaignMembersField;
            }
            set {
                this.campaignMembersField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string City {
            get {
                return this.cityField;
            }
            set {
                this.cityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Company {
            get {
                return this.companyField;
            }
            set {
                this.companyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Competition__c {
            get {
                return this.competition__cField;
            }
            set {
                this.competition__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<bool> Competitive_Deal__c {
            get {
                return this.competitive_Deal__cField;
            }
            set {
                this.competitive_Deal__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Competitive_Deal__cSpecified {
            get {
                return this.competitive_Deal__cFieldSpecified;
            }
            set {
                this.competitive_Deal__cFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Contact_City__c {
            get {
                return this.contact_City__cField;
            }
            set {
                this.contact_City__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Contact_Company__c {
            get {
                return this.contact_Company__cField;
            }
            set {
                this.contact_Company__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Contact_Country__c {
            get {
                return this.contact_Country__cField;
            }
            set {
                this.contact_Country__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Contact_Email__c {
            get {
                return this.contact_Email__cField;
            }
            set {
                this.contact_Email__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Contact_Name__c {
            get {
                return this.contact_Name__cField;
            }
            set {
                this.contact_Name__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Contact_Phone__c {
            get {
                return this.contact_Phone__cField;
            }
            set {
                this.contact_Phone__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Contact_Postal_Code__c {
            get {
                return this.contact_Postal_Code__cField;
            }
            set {
                this.contact_Postal_Code__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Contact_State_Province__c {
            get {
                return this.contact_State_Province__cField;
            }
            set {
                this.contact_State_Province__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Contact_Title__c {
            get {
                return this.contact_Title__cField;
            }
            set {
                this.contact_Title__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Account ConvertedAccount {
            get {
                return this.convertedAccountField;
            }
            set {
                this.convertedAccountField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string ConvertedAccountId {
            get {
                return this.convertedAccountIdField;
            }
            set {
                this.convertedAccountIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Contact ConvertedContact {
            get {
                return this.convertedContactField;
            }
            set {
                this.convertedContactField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string ConvertedContactId {
            get {
                return this.convertedContactIdField;
            }
            set {
                this.convertedContactIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<System.DateTime> ConvertedDate {
            get {
                return this.convertedDateField;
            }
            set {
                this.convertedDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ConvertedDateSpecified {
            get {
                return this.convertedDateFieldSpecified;
            }
            set {
                this.convertedDateFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Opportunity ConvertedOpportunity {
            get {
                return this.convertedOpportunityField;
            }
            set {
                this.convertedOpportunityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string ConvertedOpportunityId {
            get {
                return this.convertedOpportunityIdField;
            }
            set {
                this.convertedOpportunityIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<bool> Copy_End_Cust_Email__c {
            get {
                return this.copy_End_Cust_Email__cField;
            }
            set {
                this.copy_End_Cust_Email__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Copy_End_Cust_Email__cSpecified {
            get {
                return this.copy_End_Cust_Email__cFieldSpecified;
            }
            set {
                this.copy_End_Cust_Email__cFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Country {
            get {
                return this.countryField;
            }
            set {
                this.countryField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public User CreatedBy {
            get {
                return this.createdByField;
            }
            set {
                this.createdByField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string CreatedById {
            get {
                return this.createdByIdField;
            }
            set {
                this.createdByIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<System.DateTime> CreatedDate {
            get {
                return this.createdDateField;
            }
            set {
                this.createdDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CreatedDateSpecified {
            get {
                return this.createdDateFieldSpecified;
            }
            set {
                this.createdDateFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string CurrencyIsoCode {
            get {
                return this.currencyIsoCodeField;
            }
            set {
                this.currencyIsoCodeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<double> Days_Left_Until_Expiry__c {
            get {
                return this.days_Left_Until_Expiry__cField;
            }
            set {
                this.days_Left_Until_Expiry__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Days_Left_Until_Expiry__cSpecified {
            get {
                return this.days_Left_Until_Expiry__cFieldSpecified;
            }
            set {
                this.days_Left_Until_Expiry__cFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<System.DateTime> Deal_Approved_Date__c {
            get {
                return this.deal_Approved_Date__cField;
            }
            set {
                this.deal_Approved_Date__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Deal_Approved_Date__cSpecified {
            get {
                return this.deal_Approved_Date__cFieldSpecified;
            }
            set {
                this.deal_Approved_Date__cFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<bool> Deal_Forward__c {
            get {
                return this.deal_Forward__cField;
            }
            set {
                this.deal_Forward__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Deal_Forward__cSpecified {
            get {
                return this.deal_Forward__cFieldSpecified;
            }
            set {
                this.deal_Forward__cFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Deal_Source__c {
            get {
                return this.deal_Source__cField;
            }
            set {
                this.deal_Source__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Decision_Role__c {
            get {
                return this.decision_Role__cField;
            }
            set {
                this.decision_Role__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Distributor__c {
            get {
                return this.distributor__cField;
            }
            set {
                this.distributor__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Email {
            get {
                return this.emailField;
            }
            set {
                this.emailField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<System.DateTime> EmailBouncedDate {
            get {
                return this.emailBouncedDateField;
            }
            set {
                this.emailBouncedDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EmailBouncedDateSpecified {
            get {
                return this.emailBouncedDateFieldSpecified;
            }
            set {
                this.emailBouncedDateFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string EmailBouncedReason {
            get {
                return this.emailBouncedReasonField;
            }
            set {
                this.emailBouncedReasonField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public QueryResult EmailStatuses {
            get {
                return this.emailStatusesField;
            }
            set {
                this.emailStatusesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<bool> Email_New_Owner__c {
            get {
                return this.email_New_Owner__cField;
            }
            set {
                this.email_New_Owner__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Email_New_Owner__cSpecified {
            get {
                return this.email_New_Owner__cFieldSpecified;
            }
            set {
                this.email_New_Owner__cFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<System.DateTime> Estimated_Close_Date__c {
            get {
                return this.estimated_Close_Date__cField;
            }
            set {
                this.estimated_Close_Date__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Estimated_Close_Date__cSpecified {
            get {
                return this.estimated_Close_Date__cFieldSpecified;
            }
            set {
                this.estimated_Close_Date__cFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public QueryResult Events {
            get {
                return this.eventsField;
            }
            set {
                this.eventsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string FirstName {
            get {
                return this.firstNameField;
            }
            set {
                this.firstNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<bool> HasOptedOutOfEmail {
            get {
                return this.hasOptedOutOfEmailField;
            }
            set {
                this.hasOptedOutOfEmailField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HasOptedOutOfEmailSpecified {
            get {
                return this.hasOptedOutOfEmailFieldSpecified;
            }
            set {
                this.hasOptedOutOfEmailFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public QueryResult Histories {
            get {
                return this.historiesField;
            }
            set {
                this.historiesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Industry {
            get {
                return this.industryField;
            }
            set {
                this.industryField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Interested_in__c {
            get {
                return this.interested_in__cField;
            }
            set {
                this.interested_in__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<bool> IsConverted {
            get {
                return this.isConvertedField;
            }
            set {
                this.isConvertedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsConvertedSpecified {
            get {
                return this.isConvertedFieldSpecified;
            }
            set {
                this.isConvertedFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<bool> IsDeleted {
            get {
                return this.isDeletedField;
            }
            set {
                this.isDeletedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsDeletedSpecified {
            get {
                return this.isDeletedFieldSpecified;
            }
            set {
                this.isDeletedFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<bool> IsUnreadByOwner {
            get {
                return this.isUnreadByOwnerField;
            }
            set {
                this.isUnreadByOwnerField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsUnreadByOwnerSpecified {
            get {
                return this.isUnreadByOwnerFieldSpecified;
            }
            set {
                this.isUnreadByOwnerFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<System.DateTime> LastActivityDate {
            get {
                return this.lastActivityDateField;
            }
            set {
                this.lastActivityDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LastActivityDateSpecified {
            get {
                return this.lastActivityDateFieldSpecified;
            }
            set {
                this.lastActivityDateFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public User LastModifiedBy {
            get {
                return this.lastModifiedByField;
            }
            set {
                this.lastModifiedByField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string LastModifiedById {
            get {
                return this.lastModifiedByIdField;
            }
            set {
                this.lastModifiedByIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<System.DateTime> LastModifiedDate {
            get {
                return this.lastModifiedDateField;
            }
            set {
                this.lastModifiedDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LastModifiedDateSpecified {
            get {
                return this.lastModifiedDateFieldSpecified;
            }
            set {
                this.lastModifiedDateFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string LastName {
            get {
                return this.lastNameField;
            }
            set {
                this.lastNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string LeadSource {
            get {
                return this.leadSourceField;
            }
            set {
                this.leadSourceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<double> Lead_Age__c {
            get {
                return this.lead_Age__cField;
            }
            set {
                this.lead_Age__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Lead_Age__cSpecified {
            get {
                return this.lead_Age__cFieldSpecified;
            }
            set {
                this.lead_Age__cFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Lead MasterRecord {
            get {
                return this.masterRecordField;
            }
            set {
                this.masterRecordField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string MasterRecordId {
            get {
                return this.masterRecordIdField;
            }
            set {
                this.masterRecordIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Next_Action__c {
            get {
                return this.next_Action__cField;
            }
            set {
                this.next_Action__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public QueryResult Notes {
            get {
                return this.notesField;
            }
            set {
                this.notesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public QueryResult NotesAndAttachments {
            get {
                return this.notesAndAttachmentsField;
            }
            set {
                this.notesAndAttachmentsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> NumberOfEmployees {
            get {
                return this.numberOfEmployeesField;
            }
            set {
                this.numberOfEmployeesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NumberOfEmployeesSpecified {
            get {
                return this.numberOfEmployeesFieldSpecified;
            }
            set {
                this.numberOfEmployeesFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<double> Number_of_Licences__c {
            get {
                return this.number_of_Licences__cField;
            }
            set {
                this.number_of_Licences__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Number_of_Licences__cSpecified {
            get {
                return this.number_of_Licences__cFieldSpecified;
            }
            set {
                this.number_of_Licences__cFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public QueryResult OpenActivities {
            get {
                return this.openActivitiesField;
            }
            set {
                this.openActivitiesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Name Owner {
            get {
                return this.ownerField;
            }
            set {
                this.ownerField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string OwnerId {
            get {
                return this.ownerIdField;
            }
            set {
                this.ownerIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string P013_Digital_4_6_sheets__c {
            get {
                return this.p013_Digital_4_6_sheets__cField;
            }
            set {
                this.p013_Digital_4_6_sheets__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string P01_End_User__c {
            get {
                return this.p01_End_User__cField;
            }
            set {
                this.p01_End_User__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string P02_Reseller_UK_RGB_Lead__c {
            get {
                return this.p02_Reseller_UK_RGB_Lead__cField;
            }
            set {
                this.p02_Reseller_UK_RGB_Lead__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string P03_Reseller_Worldwide__c {
            get {
                return this.p03_Reseller_Worldwide__cField;
            }
            set {
                this.p03_Reseller_Worldwide__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string P04_Distributor_Worldwide__c {
            get {
                return this.p04_Distributor_Worldwide__cField;
            }
            set {
                this.p04_Distributor_Worldwide__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string P05_Strategic_Partner__c {
            get {
                return this.p05_Strategic_Partner__cField;
            }
            set {
                this.p05_Strategic_Partner__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string P06_All_in_Ones__c {
            get {
                return this.p06_All_in_Ones__cField;
            }
            set {
                this.p06_All_in_Ones__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string P07_Video_Wall__c {
            get {
                return this.p07_Video_Wall__cField;
            }
            set {
                this.p07_Video_Wall__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string P08_Send_Pricing__c {
            get {
                return this.p08_Send_Pricing__cField;
            }
            set {
                this.p08_Send_Pricing__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string P09_Xscale_Products__c {
            get {
                return this.p09_Xscale_Products__cField;
            }
            set {
                this.p09_Xscale_Products__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string P10_dravevo__c {
            get {
                return this.p10_dravevo__cField;
            }
            set {
                this.p10_dravevo__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string P11_dravevo_demo__c {
            get {
                return this.p11_dravevo_demo__cField;
            }
            set {
                this.p11_dravevo_demo__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string P12_Live_Project__c {
            get {
                return this.p12_Live_Project__cField;
            }
            set {
                this.p12_Live_Project__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string P14_Suppliers__c {
            get {
                return this.p14_Suppliers__cField;
            }
            set {
                this.p14_Suppliers__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string P15_Touch_Screen__c {
            get {
                return this.p15_Touch_Screen__cField;
            }
            set {
                this.p15_Touch_Screen__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string P16_Player_HD__c {
            get {
                return this.p16_Player_HD__cField;
            }
            set {
                this.p16_Player_HD__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Phone {
            get {
                return this.phoneField;
            }
            set {
                this.phoneField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string PostalCode {
            get {
                return this.postalCodeField;
            }
            set {
                this.postalCodeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public QueryResult ProcessInstances {
            get {
                return this.processInstancesField;
            }
            set {
                this.processInstancesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public QueryResult ProcessSteps {
            get {
                return this.processStepsField;
            }
            set {
                this.processStepsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Product__c {
            get {
                return this.product__cField;
            }
            set {
                this.product__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<double> Project_Budget_Amount__c {
            get {
                return this.project_Budget_Amount__cField;
            }
            set {
                this.project_Budget_Amount__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Project_Budget_Amount__cSpecified {
            get {
                return this.project_Budget_Amount__cFieldSpecified;
            }
            set {
                this.project_Budget_Amount__cFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<bool> Project_Budgeted__c {
            get {
                return this.project_Budgeted__cField;
            }
            set {
                this.project_Budgeted__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Project_Budgeted__cSpecified {
            get {
                return this.project_Budgeted__cFieldSpecified;
            }
            set {
                this.project_Budgeted__cFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Project_Description__c {
            get {
                return this.project_Description__cField;
            }
            set {
                this.project_Description__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Project_Name__c {
            get {
                return this.project_Name__cField;
            }
            set {
                this.project_Name__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Quantity__c {
            get {
                return this.quantity__cField;
            }
            set {
                this.quantity__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Rating {
            get {
                return this.ratingField;
            }
            set {
                this.ratingField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public RecordType RecordType {
            get {
                return this.recordTypeField;
            }
            set {
                this.recordTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string RecordTypeId {
            get {
                return this.recordTypeIdField;
            }
            set {
                this.recordTypeIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<System.DateTime> Registration_Expiration__c {
            get {
                return this.registration_Expiration__cField;
            }
            set {
                this.registration_Expiration__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Registration_Expiration__cSpecified {
            get {
                return this.registration_Expiration__cFieldSpecified;
            }
            set {
                this.registration_Expiration__cFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Reseller_Company_Name__c {
            get {
                return this.reseller_Company_Name__cField;
            }
            set {
                this.reseller_Company_Name__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Reseller_Email__c {
            get {
                return this.reseller_Email__cField;
            }
            set {
                this.reseller_Email__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Reseller_First_Name__c {
            get {
                return this.reseller_First_Name__cField;
            }
            set {
                this.reseller_First_Name__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Reseller_Last_Name__c {
            get {
                return this.reseller_Last_Name__cField;
            }
            set {
                this.reseller_Last_Name__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Reseller_Phone__c {
            get {
                return this.reseller_Phone__cField;
            }
            set {
                this.reseller_Phone__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Salutation {
            get {
                return this.salutationField;
            }
            set {
                this.salutationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public QueryResult Shares {
            get {
                return this.sharesField;
            }
            set {
                this.sharesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string State {
            get {
                return this.stateField;
            }
            set {
                this.stateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Street {
            get {
                return this.streetField;
            }
            set {
                this.streetField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<System.DateTime> SystemModstamp {
            get {
                return this.systemModstampField;
            }
            set {
                this.systemModstampField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SystemModstampSpecified {
            get {
                return this.systemModstampFieldSpecified;
            }
            set {
                this.systemModstampFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public QueryResult Tasks {
            get {
                return this.tasksField;
            }
            set {
                this.tasksField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Timescale__c {
            get {
                return this.timescale__cField;
            }
            set {
                this.timescale__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Trial_Network_Request__c {
            get {
                return this.trial_Network_Request__cField;
            }
            set {
                this.trial_Network_Request__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string View_Guidelines__c {
            get {
                return this.view_Guidelines__cField;
            }
            set {
                this.view_Guidelines__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Website {
            get {
                return this.websiteField;
            }
            set {
                this.websiteField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string partner__c {
            get {
                return this.partner__cField;
            }
            set {
                this.partner__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<bool> dravevo_User__c {
            get {
                return this.dravevo_User__cField;
            }
            set {
                this.dravevo_User__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool dravevo_User__cSpecified {
            get {
                return this.dravevo_User__cFieldSpecified;
            }
            set {
                this.dravevo_User__cFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<double> unitofwork__c {
            get {
                return this.unitofwork__cField;
            }
            set {
                this.unitofwork__cField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool unitofwork__cSpecified {
            get {
                return this.unitofwork__cFieldSpecified;
            }
            set {
                this.unitofwork__cFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public QueryResult vr__VR_Email_History_Lead__r {
            get {
                return this.vr__VR_Email_History_Lead__rField;
            }
            set {
                this.vr__VR_Email_History_Lead__rField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string website__c {
            get {
                return this.website__cField;
            }
            set {
                this.website__cField = value;
            }
        }
    }
}

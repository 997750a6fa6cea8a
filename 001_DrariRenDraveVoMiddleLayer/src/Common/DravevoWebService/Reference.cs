namespace DrariRen.DraveVo.MiddleLayer.Common.DravevoWebService {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Case_Comment__c))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RevenueForecastHistory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RevenueForecast))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(QueueSobject))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(QuantityForecastHistory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(QuantityForecast))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Purchases__c))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Project_Number__History))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ProcessInstanceWorkitem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ProcessInstanceStep))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ProcessInstance))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ProcessInstanceHistory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Period))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FiscalYearSettings))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PartnerRole))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Partner))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Organization))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OpportunityStage))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OpportunityShare))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OpportunityPartner))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OpportunityOverride))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PricebookEntry))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OpportunityLineItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OpportunityHistory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OpportunityFieldHistory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OpportunityContactRole))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OpportunityCompetitor))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OpenActivity))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NoteAndAttachment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Note))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Networks__History))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Network_Contact__c))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Missing_Network__c))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MailmergeTemplate))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LineitemOverride))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Licenses__c))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Licenses__History))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(License2__c))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Licence_Extension__c))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LeadStatus))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LeadShare))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LeadHistory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Invoices__History))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(IdeaComment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Idea))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Community))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Holiday))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Group))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GroupMember))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GoodsIn__c))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ForecastShare))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EventAttendee))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Event))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ErrorObject__c))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EmailTemplate))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Task))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EmailStatus))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EmailServicesFunction))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EmailServicesAddress))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EmailMessage))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DocumentAttachmentMap))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Folder))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Document))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DatedConversionRate))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DatabaseRequest__c))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CurrencyType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ContractStatus))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ContractHistory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ContractContactRole))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ContactShare))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ContactHistory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CategoryNode))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CategoryData))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SFDC_520_QuoteLine__c))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CaseTeamTemplateRecord))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CaseTeamTemplateMember))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CaseTeamTemplate))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CaseTeamRole))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CaseTeamMember))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CaseStatus))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Solution))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CaseSolution))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CaseShare))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CaseHistory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CaseContactRole))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Networks__c))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Network2__c))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Case))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CaseComment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SelfServiceUser))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CampaignShare))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CampaignMemberStatus))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CampaignMember))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CallCenter))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BusinessProcess))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BusinessHours))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BrandTemplate))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Batch_Script__c))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AsyncApexJob))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ApexClass))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AssignmentRule))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Product2))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Asset))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Vote))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Contract))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Approval))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ApexTrigger))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ApexPage))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ApexComponent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AdditionalNumber))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ActivityHistory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AccountShare))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AccountPartner))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AccountHistory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AccountContactRole))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(WebLink))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Pricebook2))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Project_Number__c))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Invoices__c))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Opportunity))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Campaign))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Lead))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(vr__VR_Email_History_Lead__c))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(vr__VR_Email_History_Contact__c))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UserLicense))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UserRole))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RecordType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Account))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Contact))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(User))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Profile))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Name))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Attachment))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:sobject.enterprise.soap.sforce.com")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SolutionHistory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TaskStatus))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TaskPriority))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(StockDespatch__c))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(StaticResource))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SolutionStatus))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UserPreference))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Scontrol))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SFDC_520_Quote__c))]
    public partial class sObject {
        
        private string[] fieldsToNullField;
        
        private string idField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("fieldsToNull", IsNullable=true)]
        public string[] fieldsToNull {
            get {
                return this.fieldsToNullField;
            }
            set {
                this.fieldsToNullField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:sobject.enterprise.soap.sforce.com")]
    public partial class SolutionHistory : sObject {
        
        private Name createdByField;
        
        private string createdByIdField;
        
        private System.Nullable<System.DateTime> createdDateField;
        
        private bool createdDateFieldSpecified;
        
        private string fieldField;
        
        private System.Nullable<bool> isDeletedField;
        
        private bool isDeletedFieldSpecified;
        
        private object newValueField;
        
        private object oldValueField;
        
        private Solution solutionField;
        
        private string solutionIdField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Name CreatedBy {
            get {
                return this.createdByField;
            }
            set {
                this.createdByField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string CreatedById {
            get {
                return this.createdByIdField;
            }
            set {
                this.createdByIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<System.DateTime> CreatedDate {
            get {
                return this.createdDateField;
            }
            set {
                this.createdDateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CreatedDateSpecified {
            get {
                return this.createdDateFieldSpecified;
            }
            set {
                this.createdDateFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Field {
            get {
                return this.fieldField;
            }
            set {
                this.fieldField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<bool> IsDeleted {
            get {
                return this.isDeletedField;
            }
            set {
                this.isDeletedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsDeletedSpecified {
            get {
                return this.isDeletedFieldSpecified;
            }
            set {
                this.isDeletedFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public object NewValue {
            get {
                return this.newValueField;
            }
            set {
                this.newValueField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public object OldValue {
            get {
                return this.oldValueField;
            }
            set {
                this.oldValueField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Solution Solution {
            get {
                return this.solutionField;
            }
            set {
                this.solutionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string SolutionId {
            get {
                return this.solutionIdField;
            }
            set {
                this.solutionIdField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:sobject.enterprise.soap.sforce.com")]
    public partial class Name : sObject {
        
        private string aliasField;
        
        private string emailField;
        
        private string firstNameField;
        
        private System.Nullable<bool> isActiveField;
        
        private bool isActiveFieldSpecified;
        
        private string lastNameField;
        
        private string name1Field;
        
        private string phoneField;
        
        private Profile profileField;
        
        private string profileIdField;
        
        private string titleField;
        
        private string typeField;
        
        private UserRole userRoleField;
        
        private string userRoleIdField;
        
        private string usernameField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Alias {
            get {
                return this.aliasField;
            }
            set {
                this.aliasField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Email {
            get {
                return this.emailField;
            }
            set {
                this.emailField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string FirstName {
            get {
                return this.firstNameField;
            }
            set {
                this.firstNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<bool> IsActive {
            get {
                return this.isActiveField;
            }
            set {
                this.isActiveField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsActiveSpecified {
            get {
                return this.isActiveFieldSpecified;
            }
            set {
                this.isActiveFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string LastName {
            get {
                return this.lastNameField;
            }
            set {
                this.lastNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Name", IsNullable=true)]
        public string Name1 {
            get {
                return this.name1Field;
            }
            set {
                this.name1Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Phone {
            get {
                return this.phoneField;
            }
            set {
                this.phoneField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Profile Profile {
            get {
                return this.profileField;
            }
            set {
                this.profileField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string ProfileId {
            get {
                return this.profileIdField;
            }
            set {
                this.profileIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public UserRole UserRole {
            get {
                return this.userRoleField;
            }
            set {
                this.userRoleField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string UserRoleId {
            get {
                return this.userRoleIdField;
            }
            set {
                this.userRoleIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Username {
            get {
                return this.usernameField;
            }
            set {
                this.usernameField = value;
            }
        }
    }
}

namespace DrariRen.DraveVo.MiddleLayer.Common.DravevoWebService {
    // The query result and sObject types that the generated service types name.

    public partial class QueryResult {
    }

    public partial class Account : sObject {
    }

    public partial class AccountContactRole : sObject {
    }

    public partial class AccountHistory : sObject {
    }

    public partial class AccountPartner : sObject {
    }

    public partial class AccountShare : sObject {
    }

    public partial class ActivityHistory : sObject {
    }

    public partial class AdditionalNumber : sObject {
    }

    public partial class ApexClass : sObject {
    }

    public partial class ApexComponent : sObject {
    }

    public partial class ApexPage : sObject {
    }

    public partial class ApexTrigger : sObject {
    }

    public partial class Approval : sObject {
    }

    public partial class Asset : sObject {
    }

    public partial class AssignmentRule : sObject {
    }

    public partial class AsyncApexJob : sObject {
    }

    public partial class Attachment : sObject {
    }

    public partial class Batch_Script__c : sObject {
    }

    public partial class BrandTemplate : sObject {
    }

    public partial class BusinessHours : sObject {
    }

    public partial class BusinessProcess : sObject {
    }

    public partial class CallCenter : sObject {
    }

    public partial class Campaign : sObject {
    }

    public partial class CampaignMember : sObject {
    }

    public partial class CampaignMemberStatus : sObject {
    }

    public partial class CampaignShare : sObject {
    }

    public partial class Case : sObject {
    }

    public partial class CaseComment : sObject {
    }

    public partial class CaseContactRole : sObject {
    }

    public partial class CaseHistory : sObject {
    }

    public partial class CaseShare : sObject {
    }

    public partial class CaseSolution : sObject {
    }

    public partial class CaseStatus : sObject {
    }

    public partial class CaseTeamMember : sObject {
    }

    public partial class CaseTeamRole : sObject {
    }

    public partial class CaseTeamTemplate : sObject {
    }

    public partial class CaseTeamTemplateMember : sObject {
    }

    public partial class CaseTeamTemplateRecord : sObject {
    }

    public partial class Case_Comment__c : sObject {
    }

    public partial class CategoryData : sObject {
    }

    public partial class CategoryNode : sObject {
    }

    public partial class Community : sObject {
    }

    public partial class Contact : sObject {
    }

    public partial class ContactHistory : sObject {
    }

    public partial class ContactShare : sObject {
    }

    public partial class Contract : sObject {
    }

    public partial class ContractContactRole : sObject {
    }

    public partial class ContractHistory : sObject {
    }

    public partial class ContractStatus : sObject {
    }

    public partial class CurrencyType : sObject {
    }

    public partial class DatabaseRequest__c : sObject {
    }

    public partial class DatedConversionRate : sObject {
    }

    public partial class Document : sObject {
    }

    public partial class DocumentAttachmentMap : sObject {
    }

    public partial class EmailMessage : sObject {
    }

    public partial class EmailServicesAddress : sObject {
    }

    public partial class EmailServicesFunction : sObject {
    }

    public partial class EmailStatus : sObject {
    }

    public partial class EmailTemplate : sObject {
    }

    public partial class ErrorObject__c : sObject {
    }

    public partial class Event : sObject {
    }

    public partial class EventAttendee : sObject {
    }

    public partial class FiscalYearSettings : sObject {
    }

    public partial class Folder : sObject {
    }

    public partial class ForecastShare : sObject {
    }

    public partial class GoodsIn__c : sObject {
    }

    public partial class Group : sObject {
    }

    public partial class GroupMember : sObject {
    }

    public partial class Holiday : sObject {
    }

    public partial class Idea : sObject {
    }

    public partial class IdeaComment : sObject {
    }

    public partial class Invoices__History : sObject {
    }

    public partial class Invoices__c : sObject {
    }

    public partial class LeadHistory : sObject {
    }

    public partial class LeadShare : sObject {
    }

    public partial class LeadStatus : sObject {
    }

    public partial class Licence_Extension__c : sObject {
    }

    public partial class License2__c : sObject {
    }

    public partial class Licenses__History : sObject {
    }

    public partial class Licenses__c : sObject {
    }

    public partial class LineitemOverride : sObject {
    }

    public partial class MailmergeTemplate : sObject {
    }

    public partial class Missing_Network__c : sObject {
    }

    public partial class Network2__c : sObject {
    }

    public partial class Network_Contact__c : sObject {
    }

    public partial class Networks__History : sObject {
    }

    public partial class Networks__c : sObject {
    }

    public partial class Note : sObject {
    }

    public partial class NoteAndAttachment : sObject {
    }

    public partial class OpenActivity : sObject {
    }

    public partial class Opportunity : sObject {
    }

    public partial class OpportunityCompetitor : sObject {
    }

    public partial class OpportunityContactRole : sObject {
    }

    public partial class OpportunityFieldHistory : sObject {
    }

    public partial class OpportunityHistory : sObject {
    }

    public partial class OpportunityLineItem : sObject {
    }

    public partial class OpportunityOverride : sObject {
    }

    public partial class OpportunityPartner : sObject {
    }

    public partial class OpportunityShare : sObject {
    }

    public partial class OpportunityStage : sObject {
    }

    public partial class Organization : sObject {
    }

    public partial class Partner : sObject {
    }

    public partial class PartnerRole : sObject {
    }

    public partial class Period : sObject {
    }

    public partial class Pricebook2 : sObject {
    }

    public partial class PricebookEntry : sObject {
    }

    public partial class ProcessInstance : sObject {
    }

    public partial class ProcessInstanceHistory : sObject {
    }

    public partial class ProcessInstanceStep : sObject {
    }

    public partial class ProcessInstanceWorkitem : sObject {
    }

    public partial class Product2 : sObject {
    }

    public partial class Profile : sObject {
    }

    public partial class Project_Number__History : sObject {
    }

    public partial class Project_Number__c : sObject {
    }

    public partial class Purchases__c : sObject {
    }

    public partial class QuantityForecast : sObject {
    }

    public partial class QuantityForecastHistory : sObject {
    }

    public partial class QueueSobject : sObject {
    }

    public partial class RecordType : sObject {
    }

    public partial class RevenueForecast : sObject {
    }

    public partial class RevenueForecastHistory : sObject {
    }

    public partial class SFDC_520_QuoteLine__c : sObject {
    }

    public partial class SFDC_520_Quote__c : sObject {
    }

    public partial class Scontrol : sObject {
    }

    public partial class SelfServiceUser : sObject {
    }

    public partial class Solution : sObject {
    }

    public partial class SolutionStatus : sObject {
    }

    public partial class StaticResource : sObject {
    }

    public partial class StockDespatch__c : sObject {
    }

    public partial class Task : sObject {
    }

    public partial class TaskPriority : sObject {
    }

    public partial class TaskStatus : sObject {
    }

    public partial class User : sObject {
    }

    public partial class UserLicense : sObject {
    }

    public partial class UserPreference : sObject {
    }

    public partial class UserRole : sObject {
    }

    public partial class Vote : sObject {
    }

    public partial class WebLink : sObject {
    }

    public partial class vr__VR_Email_History_Contact__c : sObject {
    }

    public partial class vr__VR_Email_History_Lead__c : sObject {
    }
}

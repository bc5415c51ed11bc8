/*
 * View model for one connecting line of a relationship diagram: it holds the two endpoint objects
 * plus the text, style and visibility flags that bindings read. The pair type in LineRelation is
 * worked out on every read from the runtime types of Source and Target, and most other computed
 * members branch on it: names, phone and card lists, tabs, duty handling and DTO mapping. Setters
 * raise change notices for themselves and for RelationContent, the combined label built from
 * Content, the statistics of non-manual links and Duty. The duty flags and IsShowDuty also write
 * into the company's PersonList and read its DutyValues, so they share state with the endpoint
 * models.
 */
using Newtonsoft.Json;
using RelationshipDepict.Diagram.Object;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Diagram
{
    /// <summary> 
    /// 线关系模型 
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class LineRelationInfoModel : ObjectViewModelBase
    {
        #region 字段
        private string _Content;
        private string _Duty;
        private int _Strength;
        private string _ArrowDirection;
        private double _LineWidth;
        private System.Windows.Media.Color _LineColor;
        private bool _IsShowRelationLinkBase;
        private bool _IsShowStatisticContent;
        private bool _IsShowDutyContent;
        private bool _IsShowDutyContentButton;
        private bool _IsSureShowDutyContent;
        /// <summary>
        /// Public field: writing it directly skips the RelationLinkBaseList setter, so
        /// IsShowStatisticContent is not recomputed and no change is raised.
        /// </summary>
        public List<RelationLinkBase> _RelationLinkBaseList;
        private bool _IsShowDutyCheckBox;
        #endregion

        #region 属性

        /// <summary>
        /// 标识
        /// </summary>
        public String Id { get; set; }

        public string TaskId { get; set; }

        /// <summary>
        /// 关系源对象
        /// </summary>
        public object Source { get; set; }

        /// <summary>
        /// 关系目标对象
        /// </summary>
        public object Target { get; set; }

        /// <summary>
        /// 箭头方向
        /// </summary>
        public int Direction { get; set; }

        /// <summary>
        /// 成员model
        /// </summary>
        public PersonInfoModel Member { get; set; }

        /// <summary>
        /// 成员Owner
        /// </summary>
        public ObjectViewModelBase MemberOwer { get; set; }

        /// <summary>
        /// 筛选条件实体
        /// </summary>
        public FilterModel FilterModelEntiry { get; set; }

        /// <summary>
        /// Recomputed on each read. The tests run in order, and a mixed pair matches when one side
        /// is of each kind, whichever way round. Example: Source a CompanyInfoModel and Target a
        /// PersonInfoModel fail the first two tests and give Person_Company, while Source a
        /// PhoneInfoModel and Target a BankCardInfoModel fall through to BankCard_Phone.
        /// </summary>
        public ManualRelationshipTypeEnum LineRelation
        {
            get
            {
                if (Source is PersonInfoModel && Target is PersonInfoModel)
                {
                    return ManualRelationshipTypeEnum.Person_Person;
                }
                else if (Source is CompanyInfoModel && Target is CompanyInfoModel)
                {
                    return ManualRelationshipTypeEnum.Company_Company;

                }
                else if ((Source is PersonInfoModel || Target is PersonInfoModel) && (Source is CompanyInfoModel || Target is CompanyInfoModel))
                {
                    return ManualRelationshipTypeEnum.Person_Company;
                }
                else if ((Source is PersonInfoModel || Target is PersonInfoModel) && (Source is PhoneInfoModel || Target is PhoneInfoModel))
                {
                    return ManualRelationshipTypeEnum.Person_Phone;
                }
                else if (Source is PhoneInfoModel &&  Target is PhoneInfoModel)
                {
                    return ManualRelationshipTypeEnum.Phone_Phone;
                }
                else if ((Source is PhoneInfoModel || Target is PhoneInfoModel) && (Source is CompanyInfoModel || Target is CompanyInfoModel))
                {
                    return ManualRelationshipTypeEnum.Phone_Company;
                }
                else if (Source is BankCardInfoModel && Target is BankCardInfoModel)
                {
                    return ManualRelationshipTypeEnum.BankCard_BankCard;
                }
                else if ((Source is PersonInfoModel || Target is PersonInfoModel) && (Source is BankCardInfoModel || Target is BankCardInfoModel))
                {
                    return ManualRelationshipTypeEnum.Person_BankCard;
                }
                else if ((Source is CompanyInfoModel || Target is CompanyInfoModel) && (Source is BankCardInfoModel || Target is BankCardInfoModel))
                {
                    return ManualRelationshipTypeEnum.BankCard_Company;
                }
                else if ((Source is PhoneInfoModel || Target is PhoneInfoModel) && (Source is BankCardInfoModel || Target is BankCardInfoModel))
                {
                    return ManualRelationshipTypeEnum.BankCard_Phone;
                }
                // Any pair matching none of the tests, including a null Source or Target, is
                // treated as Person_Person.
                return ManualRelationshipTypeEnum.Person_Person;
            }
        }

        /// <summary>
        /// Content is the first part of RelationContent, so the setter also raises that name to
        /// refresh the combined label.
        /// </summary>
        public string Content
        {
            get
            {
                return _Content;
            }
            set
            {
                _Content = value;
                OnPropertyChanged("Content");
                OnPropertyChanged("RelationContent");
            }
        }
        /// <summary>
        /// Duty is the last part of RelationContent, and IsSureShowDutyContent moves text between
        /// it and Content.
        /// </summary>
        public string Duty
        {
            get
            {
                return _Duty;
            }
            set
            {
                _Duty = value;
                OnPropertyChanged("Duty");
                OnPropertyChanged("RelationContent");
            }
        }

        public int Strength
        {
            get
            {
                return _Strength;
            }

            set
            {
                _Strength = value;
                OnPropertyChanged("Strength");
            }
        }
        //连线方向
        public string ArrowDirection
        {
            get
            {
                return _ArrowDirection;
            }

            set
            {
                _ArrowDirection = value;
                OnPropertyChanged("ArrowDirection");
            }
        }

        public double LineWidth
        {
            get
            {
                return _LineWidth;
            }

            set
            {
                _LineWidth = value;
                OnPropertyChanged("LineWidth");
            }
        }
        /// <summary>
        /// LineColorString is derived only from this value, so its notice is raised here as well.
        /// </summary>
        public System.Windows.Media.Color LineColor
        {
            get
            {
                return _LineColor;
            }

            set
            {
                _LineColor = value;
                OnPropertyChanged("LineColor");
                OnPropertyChanged("LineColorString");
            }
        }
        //线的颜色转换为字符串
        public string LineColorString
        {
            get
            {
                // Color.ToString gives the hex #AARRGGBB form, e.g. #FFFF0000 for opaque red.
                return LineColor.ToString();
            }
        }
        //统计内容
        public string StatisticContent
        {
            get
            {
                // Keeps list order and joins with a newline the Content of every link whose
                // LinkType is neither 手工 nor 自定义. Example: a 手工 link "a" followed by two other
                // links "b" and "c" gives "b", newline, "c".
                return string.Join("\n", RelationLinkBaseList.Where(r => r.LinkType != LinkTypeEnum.手工 && r.LinkType != LinkTypeEnum.自定义).Select(r => r.Content).ToList());
            }
        }

        //显示关系库内容
        public bool IsShowRelationLinkBase
        {
            get
            {
                return _IsShowRelationLinkBase;
            }
            set
            {
                _IsShowRelationLinkBase = value;
                OnPropertyChanged("IsShowRelationLinkBase");
                OnPropertyChanged("RelationContent");
            }
        }
        //是否显示统计分析线上的统计内容
        public bool IsShowStatisticContent
        {
            get
            {
                // The stored flag is ANDed with the line type. Lines such as Person_Company,
                // Company_Company, BankCard_Company and BankCard_Phone never show statistics, even
                // when the flag is true.
                return _IsShowStatisticContent && (LineRelation == ManualRelationshipTypeEnum.Person_Person || LineRelation == ManualRelationshipTypeEnum.Person_Phone ||
                    LineRelation == ManualRelationshipTypeEnum.Phone_Phone || LineRelation == ManualRelationshipTypeEnum.Phone_Company ||
                    LineRelation == ManualRelationshipTypeEnum.BankCard_BankCard || LineRelation == ManualRelationshipTypeEnum.Person_BankCard);
            }
            set
            {
                _IsShowStatisticContent = value;
                OnPropertyChanged("IsShowStatisticContent");
                OnPropertyChanged("RelationContent");
            }
        }
        public bool IsShowDutyContent
        {
            get
            {
                return _IsShowDutyContent;
            }
            set
            {
                _IsShowDutyContent = value;
                OnPropertyChanged("IsShowDutyContent");
                OnPropertyChanged("RelationContent");
            }
        }
        //是否显示修改职务按钮
        public bool IsShowDutyContentButton
        {
            get
            {
                return _IsShowDutyContentButton;
            }
            set
            {
                _IsShowDutyContentButton = value;
                OnPropertyChanged("IsShowDutyContentButton");
            }
        }
        //是否显示职务内容
        public bool IsSureShowDutyContent
        {
            get
            {
                return _IsSureShowDutyContent;
            }
            set
            {
                // Only Person_Company lines react. For other types just the flag is stored, and no
                // change notice is raised for this property in any case.
                _IsSureShowDutyContent = value;
                if (LineRelation == ManualRelationshipTypeEnum.Person_Company)
                {
                    CompanyInfoModel companyModel = null;
                    PersonInfoModel personModel = null;
                    // Person and company are picked by Source's type, so the line may point either
                    // way.
                    if (Source is PersonInfoModel)
                    {
                        personModel = (PersonInfoModel)Source;
                        companyModel = (CompanyInfoModel)Target;
                    }
                    else
                    {
                        personModel = (PersonInfoModel)Target;
                        companyModel = (CompanyInfoModel)Source;
                    }
                    // Membership is matched by Id, not by reference; tempPersonModel is the
                    // company list's own entry.
                    PersonInfoModel tempPersonModel = companyModel.PersonList?.FirstOrDefault(p => p.Id.Equals(personModel.Id));
                    if (_IsSureShowDutyContent)
                    {
                        // Duty must take Content before Content is cleared, or the text is lost.
                        // Example: Content "Manager" becomes Duty "Manager", Content "" and the
                        // person's Duty "Manager".
                        Duty = Content;
                        Content = "";
                        personModel.Duty = Duty;
                        // The field is set directly and its notice raised by hand; RelationContent
                        // has already been refreshed by the Content and Duty setters above.
                        _IsShowDutyContent = true;
                        OnPropertyChanged("IsShowDutyContent");
                        if (tempPersonModel == null)
                        {
                            companyModel.PersonList.Add(personModel);
                            // Raising IsShowDuty makes bindings re-read that getter, which resyncs
                            // Duty, Member, MemberOwer and the check-box flags from the company.
                            OnPropertyChanged("IsShowDuty");
                        }
                    }
                    else
                    {
                        if (tempPersonModel != null)
                        {
                            companyModel.PersonList.Remove(tempPersonModel);
                            OnPropertyChanged("IsShowDuty");
                        }
                        // Duty moves back into Content only when Content is empty, so text entered
                        // into Content while the duty was shown is kept and Duty stays as it was.
                        if (string.IsNullOrEmpty(Content))
                        {
                            Content = Duty;
                            Duty = "";
                        }
                    }

                }
            }
        }

        /// <summary>
        /// 显示的内容
        /// </summary>
        public string RelationContent
        {
            get
            {

                // Up to three parts are joined in fixed order: Content, StatisticContent, then
                // Duty, each only when its flag is on. A CRLF is added only once something has
                // already been written. Example: Content "A", statistics off and Duty "B" give
                // "A\r\nB"; an empty Content followed by statistics "S" gives "S" with no leading
                // break.
                StringBuilder sb = new StringBuilder();
                if (IsShowRelationLinkBase)
                {
                    sb.Append(Content);
                }
                if (IsShowStatisticContent)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append("\r\n");
                    }
                    sb.Append(StatisticContent);
                }
                if (IsShowDutyContent)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append("\r\n");
                    }
                    sb.Append(Duty);
                }
                return sb.ToString();
            }
        }

        public List<RelationLinkBase> RelationLinkBaseList
        {
            get
            {
                return _RelationLinkBaseList;
            }
            set
            {
                // The statistics flag is derived from the list. It is true only when at least one
                // entry has a LinkType other than 手工 and 自定义, and false for a null or empty list.
                // Because it goes through the IsShowStatisticContent setter, any earlier value is
                // overwritten and RelationContent is refreshed.
                _RelationLinkBaseList = value;
                if (value != null)
                {
                    if (value.Count(v => v.LinkType != LinkTypeEnum.手工 && v.LinkType != LinkTypeEnum.自定义) > 0)
                    {
                        IsShowStatisticContent = true;
                    }
                    else
                    {
                        IsShowStatisticContent = false;
                    }
                }
                else
                {
                    IsShowStatisticContent = false;
                }
                OnPropertyChanged("RelationLinkBaseList");
            }
        }

        public bool IsShowDutyCheckBox
        {
            get
            {
                return _IsShowDutyCheckBox;
            }
            set
            {
                // Unlike the other flags, this setter raises no change notice; the IsShowDuty
                // getter writes it on every read.
                _IsShowDutyCheckBox = value;
            }
        }

        /// <summary>
        /// Written by the IsShowDuty getter and holds the result of its last read.
        /// </summary>
        public bool HahDuty { get; set; }


        /// <summary>
        /// 是否显示职务
        /// </summary>
        public bool IsShowDuty
        {
            get
            {
                // Reading this has side effects. For a Person_Company line whose person, matched
                // by Id, is in the company's PersonList, it returns true and copies the company's
                // DutyValues entry for that person into Duty when one exists. It also points
                // Member at the list entry and MemberOwer at the company. Other line types, or a
                // person not in the list, give false and leave those members unchanged.
                bool result = false;
                if (LineRelation == ManualRelationshipTypeEnum.Person_Company)
                {
                    CompanyInfoModel companyModel = null;
                    PersonInfoModel personModel = null;
                    if (Source is PersonInfoModel)
                    {
                        personModel = (PersonInfoModel)Source;
                        companyModel = (CompanyInfoModel)Target;
                    }
                    else
                    {
                        personModel = (PersonInfoModel)Target;
                        companyModel = (CompanyInfoModel)Source;
                    }
                    PersonInfoModel tempPersonModel = companyModel.PersonList?.FirstOrDefault(p => p.Id.Equals(personModel.Id));
                    if (tempPersonModel != null)
                    {
                        result = true;
                        if (companyModel.DutyValues.ContainsKey(personModel.Id))
                        {
                            Duty = companyModel.DutyValues[personModel.Id];
                        }
                        Member = tempPersonModel;
                        MemberOwer = companyModel;
                    }
                }
                // HahDuty and IsShowDutyCheckBox mirror the result, except that a shown duty-edit
                // button forces the check-box flag to false.
                HahDuty = result;
                IsShowDutyCheckBox = result;
                if (_IsShowDutyContentButton)
                {
                    IsShowDutyCheckBox = false;
                }
                return result;
            }
        }

        /// <summary>
        /// With OptOut, Json.NET writes every public member not marked JsonIgnore. The other
        /// computed getters, including the side-effecting IsShowDuty, therefore run when the model
        /// is serialized.
        /// </summary>
        [JsonIgnore]
        public string SourceName
        {
            get
            {
                // For Person_Phone and Person_BankCard, a non-person Source is named 身份未知. For
                // Person_Company, the person's DisplayName is returned whichever side the person
                // is on. Phone_Company, BankCard_Company and BankCard_Phone lines fall to the
                // default and give "".
                string str = "";
                switch (LineRelation)
                {
                    case ManualRelationshipTypeEnum.Person_Person:
                        str = ((PersonInfoModel)Source).DisplayName;
                        break;
                    case ManualRelationshipTypeEnum.Person_Phone:
                        if (Source is PersonInfoModel)
                        {
                            str = ((PersonInfoModel)Source).DisplayName;
                        }
                        else
                        {
                            str = "身份未知";
                        }
                        break;
                    case ManualRelationshipTypeEnum.Person_Company:
                        if (Source is PersonInfoModel)
                        {
                            str = ((PersonInfoModel)Source).DisplayName;
                        }
                        else
                        {
                            str = ((PersonInfoModel)Target).DisplayName;
                        }
                        break;
                    case ManualRelationshipTypeEnum.Company_Company:
                        str = ((CompanyInfoModel)Source).Name;
                        break;
                    case ManualRelationshipTypeEnum.Phone_Phone:
                        str = ((PhoneInfoModel)Source).PhoneNO;
                        break;
                    case ManualRelationshipTypeEnum.BankCard_BankCard:
                        str = ((BankCardInfoModel)Source).AccountNumber;
                        break;
                    case ManualRelationshipTypeEnum.Person_BankCard:
                        if (Source is PersonInfoModel)
                        {
                            str = ((PersonInfoModel)Source).DisplayName;
                        }
                        else
                        {
                            str = "身份未知";
                        }
                        break;
                    default:
                        break;
                }
                return str;
            }
        }

        [JsonIgnore]
        public string TargetName
        {
            get
            {
                // Mirrors SourceName, so for Person_Company this is always the company's Name, and
                // the pair reads person then company regardless of direction. Example: Source a
                // person and Target a phone give SourceName the person's DisplayName and
                // TargetName 身份未知.
                string str = "";
                switch (LineRelation)
                {
                    case ManualRelationshipTypeEnum.Person_Person:
                        str = ((PersonInfoModel)Target).DisplayName;
                        break;
                    case ManualRelationshipTypeEnum.Person_Phone:
                        if (Target is PhoneInfoModel)
                        {
                            str = "身份未知";
                        }
                        else
                        {
                            str = ((PersonInfoModel)Target).DisplayName;
                        }
                        break;
                    case ManualRelationshipTypeEnum.Person_Company:
                        if (Target is CompanyInfoModel)
                        {
                            str = ((CompanyInfoModel)Target).Name;
                        }
                        else
                        {
                            str = ((CompanyInfoModel)Source).Name;
                        }
                        break;
                    case ManualRelationshipTypeEnum.Company_Company:
                        str = ((CompanyInfoModel)Target).Name;
                        break;
                    case ManualRelationshipTypeEnum.Phone_Phone:
                        str = ((PhoneInfoModel)Target).PhoneNO;
                        break;
                    case ManualRelationshipTypeEnum.BankCard_BankCard:
                        str = ((BankCardInfoModel)Target).AccountNumber;
                        break;
                    case ManualRelationshipTypeEnum.Person_BankCard:
                        if (Target is BankCardInfoModel)
                        {
                            str = "身份未知";
                        }
                        else
                        {
                            str = ((PersonInfoModel)Target).DisplayName;
                        }
                        break;
                    default:
                        break;
                }
                return str;
            }
        }

        [JsonIgnore]
        public string SourcePhones
        {
            get
            {
                string str = "";
                List<string> phonelist = new List<string>();
                if (LineRelation == ManualRelationshipTypeEnum.Person_Person)
                {
                    PersonInfoModel person = (PersonInfoModel)Source;
                    // Values come from the person's elements whose EType is ElementTypeEnum.PHONE,
                    // wrapped in brackets. Elements "x" and "y" give "(x,y)", and a person with no
                    // matching element gives "()". Only Person_Person and Person_Phone produce
                    // text; every other type gives "".
                    str = "(" + GetElementListByPerson(person, ElementTypeEnum.PHONE.ToString()) + ")";

                }
                if (LineRelation == ManualRelationshipTypeEnum.Person_Phone)
                {
                    if (Source is PersonInfoModel)
                    {
                        PersonInfoModel person = (PersonInfoModel)Source;
                        str = "(" + GetElementListByPerson(person, ElementTypeEnum.PHONE.ToString()) + ")";
                    }
                    else
                    {
                        PhoneInfoModel phone = (PhoneInfoModel)Source;
                        str = "(" + phone.PhoneNO + ")";
                    }
                }
                return str;
            }
        }

        [JsonIgnore]
        public string TargetPhones
        {
            get
            {
                // Same rules as SourcePhones applied to Target; a PhoneInfoModel endpoint
                // contributes its own PhoneNO in brackets.
                string str = "";
                List<string> phonelist = new List<string>();
                if (LineRelation == ManualRelationshipTypeEnum.Person_Person)
                {
                    PersonInfoModel person = (PersonInfoModel)Target;
                    str = "(" + GetElementListByPerson(person, ElementTypeEnum.PHONE.ToString()) + ")";

                }
                if (LineRelation == ManualRelationshipTypeEnum.Person_Phone)
                {
                    if (Target is PersonInfoModel)
                    {
                        PersonInfoModel person = (PersonInfoModel)Target;
                        str = "(" + GetElementListByPerson(person, ElementTypeEnum.PHONE.ToString()) + ")";
                    }
                    else
                    {
                        PhoneInfoModel phone = (PhoneInfoModel)Target;
                        str = "(" + phone.PhoneNO + ")";
                    }
                }
                return str;
            }
        }

        [JsonIgnore]
        public string SourceBankCards
        {
            get
            {
                string str = "";
                List<string> phonelist = new List<string>();
                if (LineRelation == ManualRelationshipTypeEnum.Person_Person)
                {
                    PersonInfoModel person = (PersonInfoModel)Source;
                    // This reads elements typed ElementTypeEnum.ACCOUNT. A BankCard_BankCard line
                    // gives "" rather than a card number, and types other than the three listed
                    // also give "".
                    str = "(" + GetElementListByPerson(person, ElementTypeEnum.ACCOUNT.ToString()) + ")";

                }
                else if (LineRelation == ManualRelationshipTypeEnum.Person_BankCard)
                {
                    if (Source is PersonInfoModel)
                    {
                        PersonInfoModel person = (PersonInfoModel)Source;
                        str = "(" + GetElementListByPerson(person, ElementTypeEnum.ACCOUNT.ToString()) + ")";
                    }
                    else
                    {
                        BankCardInfoModel bankCard = (BankCardInfoModel)Source;
                        str = "(" + bankCard.AccountNumber + ")";
                    }
                }
                else if (LineRelation == ManualRelationshipTypeEnum.BankCard_BankCard)
                {
                    BankCardInfoModel bankCard = (BankCardInfoModel)Source;
                    str = "";
                }
                return str;
            }
        }

        [JsonIgnore]
        public string TargetBankCards
        {
            get
            {
                // Same as SourceBankCards applied to Target: the person's ACCOUNT element values,
                // or the card's AccountNumber, in brackets.
                string str = "";
                List<string> phonelist = new List<string>();
                if (LineRelation == ManualRelationshipTypeEnum.Person_Person)
                {
                    PersonInfoModel person = (PersonInfoModel)Target;
                    str = "(" + GetElementListByPerson(person, ElementTypeEnum.ACCOUNT.ToString()) + ")";

                }
                else if (LineRelation == ManualRelationshipTypeEnum.Person_BankCard)
                {
                    if (Target is PersonInfoModel)
                    {
                        PersonInfoModel person = (PersonInfoModel)Target;
                        str = "(" + GetElementListByPerson(person, ElementTypeEnum.ACCOUNT.ToString()) + ")";
                    }
                    else
                    {
                        BankCardInfoModel bankCard = (BankCardInfoModel)Target;
                        str = "(" + bankCard.AccountNumber + ")";
                    }
                }
                else if (LineRelation == ManualRelationshipTypeEnum.BankCard_BankCard)
                {
                    BankCardInfoModel bankCard = (BankCardInfoModel)Source;
                    str = "";
                }
                return str;
            }
        }
        #endregion

        #region 显示项
        /// <summary>
        /// These tab flags depend only on LineRelation. Source and Target raise no change notice,
        /// so bindings see a new value only when they re-read. Person_Phone lines hide the relation
        /// tab, and only Person_Person shows the money and email tabs.
        /// </summary>
        public bool IsShowRelationTab
        {
            get
            {
                return LineRelation != ManualRelationshipTypeEnum.Person_Phone;
            }
        }

        public bool IsShowPhoneDetailsTab
        {
            get
            {
                return LineRelation == ManualRelationshipTypeEnum.Person_Phone || LineRelation == ManualRelationshipTypeEnum.Person_Person;
            }
        }

        public bool IsShowMoneyDetailsTab
        {
            get
            {
                return LineRelation == ManualRelationshipTypeEnum.Person_Person;
            }
        }

        public bool IsShowEmailDetailsTab
        {
            get
            {
                return LineRelation == ManualRelationshipTypeEnum.Person_Person;
            }
        }
        #endregion

        #region Method

        /// <summary>
        /// 映射到关系模型
        /// </summary>
        public PersonCompanyMappingDto MapToPersonCompanyMappingDto()
        {
            // Built for a Person_Company line. Ids are placed by endpoint type, so PersonID and
            // CompanyID come out the same whichever way the line points; Content and Duty are both
            // copied.
            string personId = "";
            string companyId = "";
            if (Source is PersonInfoModel)
            {
                personId = ((PersonInfoModel)Source).Id;
                companyId = ((CompanyInfoModel)Target).Id;
            }
            else
            {
                personId = ((PersonInfoModel)Target).Id;
                companyId = ((CompanyInfoModel)Source).Id;
            }
            PersonCompanyMappingDto personCompanyMapping = new PersonCompanyMappingDto()
            {
                Id = Id,
                TaskId = TaskId,
                PersonID = personId,
                CompanyID = companyId,
                Content = Content,
                Duty = Duty
            };
            return personCompanyMapping;
        }

        /// <summary>
        /// 映射到关系模型
        /// </summary>
        public CompanyMappingDto MapToCompanyMappingDto()
        {
            // Source becomes CompanyID1 and Target becomes CompanyID2, so direction is kept; Duty
            // is not carried over.
            string idOne = ((CompanyInfoModel)Source).Id;
            string idTwo = ((CompanyInfoModel)Target).Id;
            CompanyMappingDto companyMapping = new CompanyMappingDto()
            {
                Id = Id,
                TaskId = TaskId,
                CompanyID1 = idOne,
                CompanyID2 = idTwo,
                Content = Content
            };
            return companyMapping;
        }


        /// <summary>
        /// 映射到关系模型
        /// </summary>
        public PersonMappingDto MapToPersonMappingDto()
        {
            // Content is stored as TypeName, with PersonOne taken from Source and PersonTwo from
            // Target.
            string idOne = ((PersonInfoModel)Source).Id;
            string idTwo = ((PersonInfoModel)Target).Id;
            PersonMappingDto personMapping = new PersonMappingDto()
            {
                Id = Id,
                TaskId = TaskId,
                PersonOne = idOne,
                PersonTwo = idTwo,
                TypeName = Content
            };
            return personMapping;
        }

        /// <summary>
        /// 设置数据
        /// </summary>
        public void MapToModel(string id, string content)
        {
            // Goes through the Content setter, so RelationContent is refreshed too.
            Id = id;
            Content = content;
        }

        /// <summary>
        /// 克隆
        /// </summary>
        public void Clone(LineRelationInfoModel lineModel)
        {
            // Copies only label, style, filter and link values; Id, TaskId, Source, Target,
            // Direction and the duty flags stay as they are. The property setters run, so notices
            // fire. Assigning RelationLinkBaseList last recomputes IsShowStatisticContent, and the
            // list instance is shared with lineModel, not copied.
            this.Content = lineModel.Content;
            this.Strength = lineModel.Strength;
            this.LineWidth = lineModel.LineWidth;
            this.ArrowDirection = lineModel.ArrowDirection;
            this.LineColor = lineModel.LineColor;
            this.Duty = lineModel.Duty;
            this.FilterModelEntiry = lineModel.FilterModelEntiry;
            this.RelationLinkBaseList = lineModel.RelationLinkBaseList;
        }
        #endregion

        #region Priavte method
        private string GetElementListByPerson(PersonInfoModel person, string eType)
        {
            // Collects the EValue of each element whose EType equals eType, in list order, skips
            // null or empty values and joins the rest with commas. Example: matching values "a",
            // "" and "b" give "a,b". A null or empty ElementList, or no match, gives "".
            string str = "";
            List<string> phonelist = new List<string>();
            var elementlist = person.ElementList;
            if (elementlist != null && elementlist.Count > 0)
            {
                for (int i = 0; i < elementlist.Count; i++)
                {
                    if (elementlist[i].EType.Equals(eType))
                    {
                        if (!string.IsNullOrEmpty(elementlist[i].EValue))
                        {
                            phonelist.Add(elementlist[i].EValue);
                        }
                    }
                }
                if (phonelist.Count > 0)
                {

                    str = string.Join(",", phonelist);
                }
            }
            return str;
        }

        #endregion
    }

}

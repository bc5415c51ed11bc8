/*
 * Works out which kind of manual relationship a set of entity types forms, by comparing only their
 * simple type names against four model types. It tries every same-kind pair first, then the mixed
 * pairs, and falls back to Person_Person.
 */
using RelationshipDepict.Diagram.Object;
using RelationshipDepict.Interface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 手动数据的实体类帮助类
    /// </summary>
    public  class ManualRelationTypeHpler
    {

        /// <summary>
        /// The result depends only on which distinct type names appear, not on how many there are
        /// or in what order.
        /// </summary>
        public static ManualRelationshipTypeEnum GetManualRelationType(params Type[] types)
        {
            ManualRelationshipTypeEnum reType = ManualRelationshipTypeEnum.Person_Person;
            List<string> typesName = types.Select(T => T.Name).ToList();
            // Adding one name and getting a single distinct name means every given type has that
            // name. For example, (PersonInfoModel, PersonInfoModel) gives Person_Person. An empty
            // argument list also passes this first test.
            if (typesName.Union(new List<string>() { typeof(PersonInfoModel).Name }).Distinct().Count() == 1)
            {
                reType = ManualRelationshipTypeEnum.Person_Person;
            }
            else if (typesName.Union(new List<string>() { typeof(CompanyInfoModel).Name }).Distinct().Count() == 1)
            {
                reType = ManualRelationshipTypeEnum.Company_Company;
            }
            else if (typesName.Union(new List<string>() { typeof(PhoneInfoModel).Name }).Distinct().Count() == 1)
            {
                reType = ManualRelationshipTypeEnum.Phone_Phone;
            }
            else if (typesName.Union(new List<string>() { typeof(BankCardInfoModel).Name }).Distinct().Count() == 1)
            {
                reType = ManualRelationshipTypeEnum.BankCard_BankCard;
            }
            else if (typesName.Union(new List<string>() { typeof(PersonInfoModel).Name, typeof(CompanyInfoModel).Name }).Distinct().Count() == 2)
            {
                reType = ManualRelationshipTypeEnum.Person_Company;
            }
            else if (typesName.Union(new List<string>() { typeof(PersonInfoModel).Name, typeof(PhoneInfoModel).Name }).Distinct().Count() == 2)
            {
                reType = ManualRelationshipTypeEnum.Person_Phone;
            }
            else if (typesName.Union(new List<string>() { typeof(CompanyInfoModel).Name, typeof(PhoneInfoModel).Name }).Distinct().Count() == 2)
            {
                reType = ManualRelationshipTypeEnum.Phone_Company;
            }
            else if (typesName.Union(new List<string>() { typeof(CompanyInfoModel).Name, typeof(BankCardInfoModel).Name }).Distinct().Count() == 2)
            {
                reType = ManualRelationshipTypeEnum.BankCard_Company;
            }
            else if (typesName.Union(new List<string>() { typeof(PersonInfoModel).Name, typeof(BankCardInfoModel).Name }).Distinct().Count() == 2)
            {
                reType = ManualRelationshipTypeEnum.Person_BankCard;
            }
            else if (typesName.Union(new List<string>() { typeof(PhoneInfoModel).Name, typeof(BankCardInfoModel).Name }).Distinct().Count() == 2)
            {
                reType = ManualRelationshipTypeEnum.BankCard_Phone;
            }
            // Any other mix, such as three different kinds or a name outside the four models,
            // returns the starting Person_Person.
            return reType;
        }

    }
}

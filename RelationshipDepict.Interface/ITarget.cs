/*
 * Declares the target calls the service facade joins. A task's phone, bank-card and WeChat numbers
 * can be made targets, followed or unfollowed. Their linked phones and bank cards are listed by
 * number or by person, with or without filters.
 */
using System;
using System.Collections.Generic;

namespace RelationshipDepict.Interface
{
    /// <summary>
    /// Service contract of the target jobs; RelationshipDepict.WCF.RelationshipDepict carries it out.
    /// </summary>
    public interface ITarget
    {
        List<Dto.PhoneDto> GetPhoneListByPhoneRelation(string TaskId, string phoneNO);
        /// <summary>
        /// Filtered phone queries narrow by a begin and end date and by a start and end count; the
        /// optional beginTime and endTime default to null.
        /// </summary>
        List<Dto.PhoneDto> GetPhoneListByPhoneRelationWithFilter(string TaskId, string phoneNO, DateTime beingDate, DateTime endDate, int startCount, int endCount, DateTime? beginTime = null, DateTime? endTime = null);
        List<Dto.AnalyCardUserDto> GetPhoneUsers(string taskId);
        /// <summary>
        /// Follow and unfollow take the task, an int follow type and the followed item's id.
        /// </summary>
        void RemoveFollwTarget(string taskId, int followType, string id);
        void AddFollwTarget(string taskId, int followType, string id);
        bool SetToTargetPhone(string taskId, string phoneNO);
        List<Dto.AnalyCardUserDto> GetBankCardUsers(string taskId);
        List<Dto.BankCardDto> GetBankCardListByBankCardRelation(string taskId, string bankCardNO);
        /// <summary>
        /// The plural forms take a list of card numbers in place of one.
        /// </summary>
        List<Dto.BankCardDto> GetBankCardListByBankCardRelations(string taskId, List<string> bankCardNOs);
        /// <summary>
        /// Filtered bank-card queries narrow by dates and by a decimal start and end count, plus an
        /// int direction.
        /// </summary>
        List<Dto.BankCardDto> GetBankCardListByBankCardRelationWithFilter(string taskId, string bankCardNO, DateTime beingDate, DateTime endDate, decimal startCount, decimal endCount, int direction);
        List<Dto.BankCardDto> GetBankCardListByBankCardRelationsWithFilter(string taskId, List<string> bankCardNOs, DateTime beingDate, DateTime endDate, decimal startCount, decimal endCount, int direction);
        bool SetToTargetBankAccount(string taskId, string bandCardNO);
        List<Dto.TargetDto> GetTargetList(string taskId, int targetTypeNumber);
        Dto.TargetObjectStatisticsDto GetTargetObject(string taskid);
        void UpdateFollowSort(List<Dto.FollowSortDto> followSorts);
        List<Dto.PhoneDto> GetPhoneListByPersonRelation(string TaskId, string personId);
        List<Dto.PhoneDto> GetPhoneListByPersonRelationWithFilter(string TaskId, string personId, DateTime beingDate, DateTime endDate, int startCount, int endCount, DateTime? beginTime = null, DateTime? endTime = null);
        List<Dto.BankCardDto> GetBankCardListByPersonRelation(string taskId, string personId);
        List<Dto.BankCardDto> GetBankCardListByPersonRelationWithFilter(string taskId, string personId, DateTime beingDate, DateTime endDate, decimal startCount, decimal endCount);
        /// <summary>
        /// Filter2 takes the same arguments as the call above, plus the int direction.
        /// </summary>
        List<Dto.BankCardDto> GetBankCardListByPersonRelationWithFilter2(string taskId, string personId, DateTime beingDate, DateTime endDate, decimal startCount, decimal endCount, int direction);
        bool SetToTargetWXAccount(string taskId, string account);
}
}

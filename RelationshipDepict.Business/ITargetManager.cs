using System;
using System.Collections.Generic;
using RelationshipDepict.Dto;

namespace RelationshipDepict.Business
{
    /// <summary>
    /// 账单目标
    /// </summary>
    public interface ITargetManager
    {
        #region 手机账单目标
        /// <summary>
        /// 根据人员关系查询出该人员的所有手机号
        /// </summary>
        /// <param name="TaskId"></param>
        /// <param name="personId"></param>
        /// <returns></returns>
        List<PhoneDto> GetPhoneListByPersonRelation(string TaskId, string personId);


        /// <summary>
        /// 在电话关系图中，根据有联系的电话关系，查询出相关联电话
        /// </summary>
        /// <param name="TaskId"></param>
        /// <param name="phone"></param>
        /// <returns></returns>
        List<PhoneDto> GetPhoneListByPhoneRelation(string TaskId, string phoneNO);

        /// <summary>
        /// 根据条件，在电话关系图中，根据有联系的电话关系，查询出相关联电话
        /// </summary>
        /// <param name="TaskId"></param>
        /// <param name="phoneNO"></param>
        /// <returns></returns>
        List<PhoneDto> GetPhoneListByPhoneRelationWithFilter(string TaskId, string phoneNO, DateTime beingDate, DateTime endDate, int startCount,int endCount, DateTime? beginTime = null, DateTime? endTime = null);

        /// <summary>
        /// 根据条件查询出该人员的所有手机号
        /// </summary>
        /// <param name="TaskId"></param>
        /// <param name="personId"></param>
        /// <returns></returns>
        List<PhoneDto> GetPhoneListByPersonRelationWithFilter(string TaskId, string personId, DateTime beingDate, DateTime endDate, int startCount, int endCount, DateTime? beginTime = null, DateTime? endTime = null);


        /// <summary>
        /// 根据任务id获取主账户和给给账户数据
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        List<AnalyCardUserDto> GetPhoneUsers(string taskId);

        /// <summary>
        /// 列表编辑画面--将电话号码设为目标对象
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        bool SetToTargetPhone(string taskId, string phoneNO);

        #endregion

        /// <summary>
        /// 目标页面，获取一共有多少的条数
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="phone"></param>
        /// <returns></returns>
        int GetBankCardDetailsCount(string taskID, string bankCardNO);

        /// <summary>
        /// 根据银行流水账号和任务id获取主账户和给给账户数据
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        List<AnalyCardUserDto> GetBankCardUsers(string taskId);

        /// <summary>
        /// 列表编辑画面--将银行账号设为目标对象
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        bool SetToTargetBankAccount(string taskId, string bandCardNO);






        #region 银行账单目标
        /// <summary>
        ///根据人员关系查询出该人员的所有使用到的银行卡号
        /// </summary>
        /// <param name="TaskId"></param>
        /// <param name="personId"></param>
        /// <returns></returns>
        List<BankCardDto> GetBankCardListByPersonRelation(string taskId, string personId);

        /// <summary>
        /// 在人员关系图中，根据条件，获取人员关联下所有的银行卡账户信息列表
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="personId"></param>
        /// <param name="beingDate"></param>
        /// <param name="endDate"></param>
        /// <param name="startCount"></param>
        /// <param name="endCount"></param>
        /// <returns></returns>
        List<BankCardDto> GetBankCardListByPersonRelationWithFilter(string taskId, string personId, DateTime beingDate, DateTime endDate, decimal startCount, decimal endCount);

        /// <summary>
        /// 在人员关系图中，根据条件，获取人员关联下所有的银行卡账户信息列表
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="personId"></param>
        /// <param name="beingDate"></param>
        /// <param name="endDate"></param>
        /// <param name="startCount"></param>
        /// <param name="endCount"></param>
        /// <returns></returns>
        List<BankCardDto> GetBankCardListByPersonRelationWithFilter2(string taskId, string personId, DateTime beingDate, DateTime endDate, decimal startCount, decimal endCount,int direction);

        /// <summary>
        /// 根据有银行账户卡交易关系的，查询关联账户
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="bankCardNO"></param>
        /// <returns></returns>
        List<BankCardDto> GetBankCardListByBankCardRelation(string taskId, string bankCardNO);

        /// <summary>
        /// 根据有银行账户卡交易关系的，查询所有的流出流出的卡
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="bankCardNO"></param>
        /// <returns></returns>
        List<BankCardDto> GetBankCardListByBankCardRelations(string taskId, List<string> bankCardNOs);

        /// <summary>
        /// 根据有银行账户卡交易关系的，查询关联账户
        /// </summary>
        /// <param name="TaskId"></param>
        /// <param name="personId"></param>
        /// <param name="beingDate"></param>
        /// <param name="endDate"></param>
        /// <param name="startCount"></param>
        /// <param name="endCount"></param>
        /// <returns></returns>
        List<BankCardDto> GetBankCardListByBankCardRelationWithFilter(string taskId, string bankCardNO, DateTime beingDate, DateTime endDate, decimal startCount, decimal endCount, int direction );

        /// <summary>
        /// Same as the single-card filtered version, but over a list of card numbers.
        /// </summary>
        List<BankCardDto> GetBankCardListByBankCardRelationsWithFilter(string taskId, List<string> bankCardNOs, DateTime beingDate, DateTime endDate, decimal startCount, decimal endCount, int direction);
        #endregion

        /// <summary>
        /// 根据任务id获取目标对象
        /// </summary>
        /// <param name="taskid"></param>
        /// <returns></returns>
        TargetObjectStatisticsDto GetTargetObject(string taskid);

        /// <summary>
        /// Saves the order of followed targets.
        /// </summary>
        void UpdateFollowSort(List<FollowSortDto> followSorts);

        /// <summary>
        /// Removes a target from the follow list of the given type.
        /// </summary>
        void RemoveFollwTarget(string taskId, int followType, string targetId);

        /// <summary>
        /// Adds a target to the follow list of the given type.
        /// </summary>
        void AddFollwTarget(string taskId, int followType, string targetId);

        /// <summary>
        /// Lists the task's targets of the given type number.
        /// </summary>
        List<TargetDto> GetTargetList(string taskId,int targetTypeNumber);

        List<AnalyCardUserDto> GetWXAccountUsers(string taskId);
        bool SetToTargetWXAccount(string taskId, string account);
}
}

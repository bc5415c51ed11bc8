using RelationshipDepict.Dto;
using System.Collections.Generic;

namespace RelationshipDepict.Business
{
    /// <summary>
    /// 人员信息管理接口
    /// </summary>
    public interface IPersonManager
    {
        /// <summary>
        /// 保存人员信息
        /// </summary>
        /// <param name="personDto">人员信息</param>
        /// <returns>人员SeqenceKey</returns>
        string SavePerson(PersonDto personDto);

        /// <summary>
        /// 通过人员信息SeqenceKey获取人员信息
        /// </summary>
        /// <param name="personId">人员信息SeqenceKey</param>
        /// <returns></returns>
        PersonDto GetPerson(string personId);

        /// <summary>
        /// 通过人员姓名查询人员信息
        /// </summary>
        /// <param name="Name">人员姓名</param>
        /// <returns></returns>
        PersonDto GetPersonByName(string taskid, string name);
     
        /// <summary>
        /// 获取任务下所有的目标人员
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns>人员列表</returns>
        List<PersonDto> GetPersonList(string taskId);

        /// <summary>
        /// 关系图详情-人员关系-根据任务id和当前人员对象，变更选择列表对象
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="personDto"></param>
        /// <returns></returns>
        List<PersonDto> GetRelationPersonById(string taskId, string personId);
      
        /// <summary>
        /// 获得人员是否可以删除的状态
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="personId"></param>
        /// <returns></returns>
        bool GetPersoneCanDelete(string taskId, string personId);

        /// <summary>
        /// 判断是否存在
        /// </summary>
        /// <param name="personId"></param>
        /// <param name="taskId"></param>
        /// <param name="pkey"></param>
        /// <returns></returns>
        string GetPersonExist(string personId, string taskId,string pkey,string idCard);

        /// <summary>
        /// 查询任务下面的人员
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        List<PersonDto> GetPersonListByDisplaName(string taskId, string name);

        /// <summary>
        /// Takes no task id, so it is not limited to a single task.
        /// </summary>
        List<PersonDto> GetMergePerson();
    }
}

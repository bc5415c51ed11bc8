/*
 * Lists all elements of a task and the person element types.
 */
using System.Collections.Generic;
using RelationshipDepict.Dto;

namespace RelationshipDepict.Business
{
    public interface IElementManager
    {
        List<ElementDto> GetTaskAllElements(string taskId);

        /// <summary>
        /// 查询人员要素类型
        /// </summary>
        /// <returns></returns>
        List<PersonElementTypeDto> GetPersonElementTypeList();
    }
}

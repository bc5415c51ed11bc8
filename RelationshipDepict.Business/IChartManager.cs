/*
 * Declares management of a task's relationship charts and organization charts: adding, renaming,
 * deleting, ordering and updating diagram data, plus checks on whether an archive or relation is
 * already present. AddRelationshipChart returns a string, while the other chart calls address
 * charts by a string id.
 */
using System.Collections.Generic;
using RelationshipDepict.Dto;

namespace RelationshipDepict.Business
{
    public interface IChartManager
    {
    
        string AddRelationshipChart(RelationshipChartDto info);

        bool DeleteRSChart(string chartId);
        
        void RSChartRemane(string chartId, string name);

        RelationshipChartDto GetRSChart(string id);
        List<RelationshipChartDto> GetRSChartList(string taskId);

        /// <summary>
        /// The task's charts; with withDiagramData their diagram data too.
        /// </summary>
        List<RelationshipChartDto> GetRSChartList(string taskId, bool withDiagramData);

        void SortChart(List<RelationshipChartDto> dtos);

        void UpdateRSChartDiagram(UpdateDiagramDto diagramDto);

        /// <summary>
        /// Both existence checks take the current chart id as well as the task id.
        /// </summary>
        bool ExistArchive(string taskId,string currentchartId, string archiveId);

        bool ExistRelation(string taskId, string currentchartId, string  id);

        void SaveOrgChartDiagram(OrganizationChartDto info);

        OrganizationChartDto GetOrgChartDiagram(string id);

        void DeleteOrgChartDiagram(string id);
    }
}

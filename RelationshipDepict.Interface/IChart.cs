/*
 * Declares creating, renaming, sorting, reading and deleting a task's relationship charts. It also
 * covers the existence checks for archives and relations, and saving, reading and deleting
 * organization chart diagrams by id.
 */
using System;
using System.Collections.Generic;

namespace RelationshipDepict.Interface
{
    /// <summary>
    /// Service contract of the chart jobs; RelationshipDepict.WCF.RelationshipDepict carries it out.
    /// </summary>
    public interface IChart
    {
        string AddRelationshipChart(Dto.RelationshipChartDto info);
        bool DeleteRSChart(string chartId);
        void RSChartRemane(string chartId, string name);
        Dto.RelationshipChartDto GetRSChart(string id);
        List<Dto.RelationshipChartDto> GetRSChartList(string taskId);
        /// <summary>
        /// This overload adds a withDiagramData flag; the one-argument form leaves that choice to
        /// the implementation.
        /// </summary>
        List<Dto.RelationshipChartDto> GetRSChartList(string taskId, bool withDiagramData);
        void SortChart(List<Dto.RelationshipChartDto> dtos);
        bool ExistArchive(string taskId, string currentchartId, string archiveId);
        bool ExistRelation(string taskId, string currentchartId, string id);
        void SaveOrgChartDiagram(Dto.OrganizationChartDto info);
        Dto.OrganizationChartDto GetOrgChartDiagram(string id);
        void DeleteOrgChartDiagram(string id);
        void UpdateRSChartDiagram(Dto.UpdateDiagramDto diagramDto);
    }
}

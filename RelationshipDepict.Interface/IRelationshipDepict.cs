namespace RelationshipDepict.Interface
{
    /// <summary>
    /// The service facade the view models reach through ProxyFactory.CreateProxy; it joins the
    /// contracts of every data job. RelationshipDepict.WCF.RelationshipDepict implements it.
    /// </summary>
    public interface IRelationshipDepict : IImport, ITemplate, IBankData, IPhoneData, IAnalysis, ISurveyArchive,
        ISetting, IChart, ITarget, ICustomTag, IFileService, IElement, IBusinessTag, IPerson, IImportFileRecord,
        ICompany, IMapStyle, ISynergy, IAttachFile, IThinkingChart, IRelease, IWXData
    {
    }
}

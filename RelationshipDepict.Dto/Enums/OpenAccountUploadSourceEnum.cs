namespace RelationshipDepict.Dto.Enums
{
    /// <summary>
    /// Where a stored account-opening record (t_rs_bankcarduserinfo.Source) came from; the records
    /// drawn out of bank bills are written with 2.
    /// </summary>
    public enum OpenAccountUploadSourceEnum
    {
        AnalysisHistoryTransctionData = 2
    }
}

/*
 * Declares reading a user's chart authorization cache entries by user id and storing a replacement
 * list for that user.
 */
using System.Collections.Generic;
using RelationshipDepict.Dto;
using RelationshipDepict.Data;
using Miverio.IA.Infrastructure.Core;

namespace RelationshipDepict.Business
{
    public interface IChartAuthManager
    {
        List<ThinkingChartAuthCacheDto> GetMasterAuthByUserId(string userId);
        bool SetMasterAuth(string userId, List<ThinkingChartAuthCacheDto> dtos);
    }
}

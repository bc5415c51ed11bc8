/*
 * Keeps a per-user cache of chart authority rows in table t_rs_thinkingchartauthcache. One method
 * reads all of a user's rows; the other replaces them by deleting every row for the user and then
 * running one multi-row insert built from numbered parameters. The class is registered with the
 * container as IChartAuthManager with component type Single and works through the injected
 * IMysqlDb handle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RelationshipDepict.Dto;
using RelationshipDepict.Data;
using Miverio.IA.Infrastructure.Core;

namespace RelationshipDepict.Business
{
    [IocRegister(typeof(IChartAuthManager), ComponentType = IocComponentType.Single)]
    public class  ChartAuthManager : IChartAuthManager
    {
        private IMysqlDb DBContext;

        public ChartAuthManager(IMysqlDb dbContext)
        {
            this.DBContext = dbContext;
        }

        public List<ThinkingChartAuthCacheDto> GetMasterAuthByUserId(string userId)
        {
            // Matches rows only by the userId column, so the result holds every cached authority
            // row for that user, whichever masterId it belongs to.
            var sql = @"SELECT * from t_rs_thinkingchartauthcache t where t.userId = @userId";
            return DBContext.SqlDapper.GetModelList<ThinkingChartAuthCacheDto>(sql, new { userId = userId });
        }

        public bool SetMasterAuth(string userId, List<ThinkingChartAuthCacheDto> dtos)
        {
            // A null or empty list returns true before any SQL runs, so the user's existing cached
            // rows are kept rather than cleared.
            if (dtos == null)
                return true;
            if (dtos.Count() == 0)
                return true;
            // The userId check runs only after the list checks, so an empty id with an empty list
            // still reports true.
            if (string.IsNullOrEmpty(userId))
                return false;
            // The delete is keyed on the userId argument, while the inserted rows take userId from
            // each dto, so callers should pass matching values.
            var sql = "delete from t_rs_thinkingchartauthcache where userId=@userId";
            DBContext.SqlDapper.ExecuteCommand(sql, new { userId = userId });

            StringBuilder builder = new StringBuilder();
            builder.Append("Insert into t_rs_thinkingchartauthcache(userId,masterId,AuthorityType,cloudId,AuthKey,AuthName,PropertyName,PropertyValue,Condition,Id)  values ");
            var parameters = new Dictionary<string, object>();
            var index = 0;
            foreach (var data in dtos)
            {
                // Each row gets its own suffixed parameter names. For example, two dtos produce
                // (@userId0,…,@Id0),(@userId1,…,@Id1), with the trailing comma removed afterwards.
                builder.Append(string.Format("(@userId{0},@masterId{0},@AuthorityType{0},@cloudId{0},@AuthKey{0},@AuthName{0},@PropertyName{0},@PropertyValue{0},@Condition{0},@Id{0}),", index));
                // All ten values are bound as strings through Convert.ToString, whatever the dto
                // property types are.
                parameters.Add("userId" + index, Convert.ToString(data.userId));
                parameters.Add("masterId" + index, Convert.ToString(data.masterId));
                parameters.Add("AuthorityType" + index, Convert.ToString(data.AuthorityType));
                parameters.Add("cloudId" + index, Convert.ToString(data.cloudId));
                parameters.Add("AuthKey" + index, Convert.ToString(data.AuthKey));
                parameters.Add("AuthName" + index, Convert.ToString(data.AuthName));
                parameters.Add("PropertyName" + index, Convert.ToString(data.PropertyName));
                parameters.Add("PropertyValue" + index, Convert.ToString(data.PropertyValue));
                parameters.Add("Condition" + index, Convert.ToString(data.Condition));
                parameters.Add("Id" + index, Convert.ToString(data.Id));
                index++;
            }
            var generateSql = builder.ToString().TrimEnd(',');
            DBContext.SqlDapper.ExecuteCommand(generateSql, parameters);

            return true;
        }

    }
}

/*
 * Stores each owner's friends and friend groups in the t_rs_friend and t_rs_friendtype tables.
 * FromUserId marks the owning user, and UserId on a friend row marks the befriended user.
 * SynchronFriends reconciles both tables against full lists sent by a caller, while the other
 * methods add, replace, move, rename or delete single rows. AddFriend relies on AddFriendType to
 * create a missing group, and AddFriendType and AddFriendGroud both work as replace-by-id by
 * deleting before inserting. Every method works through the one injected database context.
 */
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Ioc;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RelationshipDepict.Business
{
    /// <summary>
    /// Registered as a singleton, so the injected context in the field is its only state and is
    /// shared by every caller.
    /// </summary>
    [IocRegister(typeof(IFriendManager), LifeStyle.Singleton)]
    public class FriendManager : IFriendManager
    {
        private IMysqlDb DBContext;
        public FriendManager(IMysqlDb DBContext)
        {
            this.DBContext = DBContext;
        }
        /// <summary>
        /// 同步朋友
        /// </summary>
        /// <param name="friendTypes"></param>
        /// <param name="friendDtos"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public bool SynchronFriends(List<FriendTypeDto> friendTypes, List<FriendDto> friendDtos, string userId)
        {
            // isOk is overwritten by each command that runs, so the result reports only the last
            // one. It stays false when nothing needs to change, for example when both lists
            // already match the database.
            bool isOk = false;
           
            // Both lists are read with Count directly, so neither may be null. An empty
            // friendTypes list skips the group sync entirely and removes no groups.
            if(friendTypes.Count>0)
            {
                // The whole list is treated as belonging to the first item's FromUserId, and the
                // diff query and the delete below use only that owner.
                string fromUserId = friendTypes.Select(T => T.FromUserId).FirstOrDefault();
                if (fromUserId!=null)
                {
                    string sql = "SELECT * FROM  t_rs_friendType   where FromUserId = @FromUserId";
                    List<t_rs_friendtype> findFriendType = DBContext.SqlDapper.GetModelList<t_rs_friendtype>(sql, new { FromUserId = fromUserId });
                    if (findFriendType != null)
                    {
                        // Groups are matched by Id only. For example, stored {g1,g2} and sent
                        // {g2,g3} insert g3 and delete g1, while g2 is left as stored even if its
                        // sent name differs.
                        List<string> addIds =
                      friendTypes.Select(t => t.Id).ToList();

                        List<string> allIds =
                            findFriendType.Select(t => t.Id).ToList();
                        //新增的更新信息
                        List<string> add_ids = addIds.Except(allIds).ToList();
                        //不需要的数据
                        List<string> del_ids = allIds.Except(addIds).ToList();
                        
                        

                        if (add_ids != null && add_ids.Count > 0)
                        {
                            var addFriendTypeIds = friendTypes.Where<FriendTypeDto>(t => add_ids.Contains(t.Id)).ToList();
                            var add_t_rs_friendTypes = AutoMapperHelper.MapToList<t_rs_friendtype>(addFriendTypeIds);
                            string sqlBulk = DBContext.BulkInsertSql(add_t_rs_friendTypes, "t_rs_friendtype");
                            // Only the new groups are inserted, through one bulk insert statement
                            // built from the mapped rows.
                            isOk = DBContext.SqlDapper.ExecuteCommand(sqlBulk);
                        }

                        if (del_ids != null && del_ids.Count > 0)
                        {
                            string sqlDele = "delete from t_rs_friendtype where FromUserId = @FromUserId and Id in @Ids";
                            isOk = DBContext.SqlDapper.ExecuteCommand(sqlDele, new { FromUserId = fromUserId, Ids = del_ids });
                        }
                    }
                    else
                    {
                        // This branch runs only when the query returns null rather than an empty
                        // list. It clears the groups of every FromUserId in the list and then
                        // inserts the whole list.
                        string sqlDele = "delete from t_rs_friendtype where FromUserId in @FromUserId";
                        isOk = DBContext.SqlDapper.ExecuteCommand(sqlDele, new { FromUserId = friendTypes.Select(T=>T.FromUserId).ToList() });
                        var ListAdd = AutoMapperHelper.MapToList<t_rs_friendtype>(friendTypes);
                        sqlDele = DBContext.BulkInsertSql(ListAdd, "t_rs_friendtype");
                        isOk = DBContext.SqlDapper.ExecuteCommand(sqlDele);
                    }
                   
                   
                }
                
            }
            if (friendDtos.Count > 0)
            {
                string fromUserId = friendDtos.Select(T => T.FromUserId).FirstOrDefault();
                if (fromUserId != null)
                {
                    string sql = "SELECT * FROM  t_rs_friend   where FromUserId = @FromUserId";
                    List<t_rs_friend> findFriends = DBContext.SqlDapper.GetModelList<t_rs_friend>(sql, new { FromUserId = fromUserId });
                    if (findFriends != null)
                    {
                        // Friends are diffed by the befriended UserId, so adding and deleting are
                        // decided per befriended user for the first item's owner.
                        List<string> addIds =
                         friendDtos.Select(t => t.UserId).ToList();

                        List<string> allIds =
                            findFriends.Select(t => t.UserId).ToList();
                        //新增的更新信息
                        List<string> add_ids = addIds.Except(allIds).ToList();
                        //不需要的数据
                        List<string> del_ids = allIds.Except(addIds).ToList();

                        // A second key joins UserId and group id with an underscore to find
                        // friends whose group changed. Pairs that are sent but not stored include
                        // both moved friends and the brand-new ones found above.
                        List<string> my_all =
                        friendDtos.Select(t => t.UserId+"_" +t.FriendTypeId).ToList();

                        List<string> db_all =
                            findFriends.Select(t => t.UserId + "_" + t.FriendTypeID).ToList();

                        var update_ids = my_all.Except(db_all).ToList();
                       
                        if (add_ids != null && add_ids.Count > 0)
                        {
                            var addFriendids = friendDtos.Where<FriendDto>(t => add_ids.Contains(t.UserId)).ToList();
                            var add_friends = AutoMapperHelper.MapToList<t_rs_friend>(addFriendids);
                            string sqlBulk = DBContext.BulkInsertSql(add_friends, "t_rs_friend");
                            isOk = DBContext.SqlDapper.ExecuteCommand(sqlBulk);
                        }
                        if (del_ids != null && del_ids.Count > 0)
                        {
                            string sqlDele = "delete from t_rs_friend where FromUserId = @FromUserId and UserId in @Ids";
                            isOk = DBContext.SqlDapper.ExecuteCommand(sqlDele, new { FromUserId = fromUserId, Ids = del_ids });
                        }
                        // For example, stored {A_1} and sent {A_2, B_1} give add_ids {B} and
                        // update_ids {A_2, B_1}. B is inserted first, then A and B are both
                        // deleted and reinserted from the sent list, ending with A in group 2 and
                        // B stored once.
                        if (update_ids != null && update_ids.Count > 0)
                        {

                            // The user id is taken back as the text before the first underscore of
                            // each key.
                            var user_ids = update_ids.Select(t => t.Split('_')[0]).ToList();
                            string sqlDele = "delete from t_rs_friend where FromUserId = @FromUserId and UserId in @Ids";
                            isOk = DBContext.SqlDapper.ExecuteCommand(sqlDele, new { FromUserId = fromUserId, Ids = user_ids });

                            // Reinserted rows are mapped from the sent dtos, so their Id and
                            // Remark replace the stored ones.
                            var addFriendUpdateids = friendDtos.Where<FriendDto>(t => user_ids.Contains((t.UserId))).ToList();
                            var add_friends_update = AutoMapperHelper.MapToList<t_rs_friend>(addFriendUpdateids);
                            string sqlBulk = DBContext.BulkInsertSql(add_friends_update, "t_rs_friend");
                            isOk = DBContext.SqlDapper.ExecuteCommand(sqlBulk);
                        }
                    }
                    else
                    {
                        // As with groups, this runs only on a null query result. It clears the
                        // friends of every FromUserId in the list and inserts them all.
                        string sqlDele = "delete from t_rs_friend where FromUserId in @FromUserId";
                        isOk = DBContext.SqlDapper.ExecuteCommand(sqlDele, new {FromUserId = friendDtos.Select(T => T.FromUserId).ToList() });

                        var ListAdd = AutoMapperHelper.MapToList<t_rs_friend>(friendDtos);
                        sqlDele = DBContext.BulkInsertSql(ListAdd, "t_rs_friend");
                        isOk = DBContext.SqlDapper.ExecuteCommand(sqlDele);
                    }
                }
            }else if(!string.IsNullOrEmpty(userId))
            {
                string sqlDele = "delete from t_rs_friend where FromUserId = @FromUserId";
                isOk = DBContext.SqlDapper.ExecuteCommand(sqlDele, new {FromUserId = userId});
            }
            return isOk;
        }
        /// <summary>
        /// 添加一个朋友类型
        /// </summary>
        /// <param name="friendType"></param>
        public void AddFriendType(FriendTypeDto friendType)
        {
            // Deleting by Id before adding turns this into a replace, so an existing group with
            // the same Id is overwritten by the new row.
            DBContext.Delete<t_rs_friendtype>(friendType.Id);
            DBContext.Add<t_rs_friendtype>(AutoMapperHelper.MapTo<t_rs_friendtype>(friendType));
        }
        /// <summary>
        /// 根据制定登记用户获取他创建的所有朋友类型
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public List<FriendTypeDto> GetFriendTypes(string userId)
        {
            string sql = "select * from t_rs_friendType t  where t.FromUserId=@FromUserId";
            var data= DBContext.SqlDapper.GetModelList<FriendTypeDto>(sql, new { FromUserId = userId });
            return data;
        }
        /// <summary>
        /// 添加好友
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public FriendDto AddFriend(FriendDto dto)
        {
            // The friend row always gets a fresh Guid, so calling this twice for the same pair
            // stores two rows. The new Id is copied back onto the returned dto.
            var friendDb = new t_rs_friend()
            {
                Id=Guid.NewGuid().ToString(),
                FriendTypeID=dto.FriendTypeId,
                FromUserId=dto.FromUserId,
                UserId=dto.UserId,
                Remark=dto.Remark
            };
            DBContext.Add<t_rs_friend>(friendDb);
            dto.Id = friendDb.Id;
            // A group with the dto's FriendTypeId and FriendType name is built and marked editable
            // and deletable. It is saved only when no group with that Id exists yet.
            FriendTypeDto type = new FriendTypeDto();
            type.Id = dto.FriendTypeId;
            type.FromUserId = dto.FromUserId;
            type.Name = dto.FriendType;
            type.CanEditAndDelete = true;
            string typeSql = "select * from t_rs_friendType t  where t.Id=@Id";
            var existTypes = DBContext.SqlDapper.GetModelList<t_rs_friendtype>(typeSql, new { Id = dto.FriendTypeId });
            if (existTypes == null || existTypes.Count == 0)
            {
                AddFriendType(type);
            }
            return dto;
        }
        /// <summary>
        /// 删除某个朋友
        /// </summary>
        /// <param name="id"></param>
        public void DeleteFriend(string id)
        {
            // Deletes by the row's own Id, not by the befriended user's id.
            DBContext.Delete<t_rs_friend>(id);
        }
        /// <summary>
        /// 根据FromUserId,UserId删除朋友
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="fromUserId"></param>
        public void DeleteFriendByUserIdAndFromUserId(string userId, string fromUserId)
        {
            string sql = "delete from t_rs_friend where userId=@UserId and FromUserId = @fromUserId";
          
            DBContext.SqlDapper.ExecuteCommand(sql, new { UserId=userId,fromUserId=fromUserId });
        }
        /// <summary>
        /// 更新所属朋友分组
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="friendTypeID"></param>
        /// <param name="fromUserId"></param>
        public void UpdateFriendGroud(string userId, string friendTypeID, string fromUserId)
        {
            // Moves every row of the owner that points at the user to the new group. Nothing is
            // inserted when no row matches.
            string sql = @"update t_rs_friend
                            set friendTypeID=@FriendTypeID
                            where userId=@UserId and FromUserId=@FromUserId";

            DBContext.SqlDapper.ExecuteCommand(sql, new { userId = userId,
                friendTypeID = friendTypeID,
                fromUserId = fromUserId });
        }
        /// <summary>
        /// 添加好友分组
        /// </summary>
        /// <param name="id"></param>
        /// <param name="fromUserId"></param>
        /// <param name="friendType"></param>
        /// <param name="canEditAndDelete"></param>
        public void AddFriendGroud(string id,string fromUserId, string friendType,bool canEditAndDelete)
        {
            // Createtime is set to the local time of this call. Because the old row is deleted
            // first, an existing group's creation time is replaced too.
            var friendType_db = new t_rs_friendtype()
            {
                Id=id,
                FromUserId = fromUserId,
                Createtime=DateTime.Now,
                Name= friendType,
                CanEditAndDelete= canEditAndDelete
            };
            DBContext.Delete<t_rs_friendtype>(id);
            DBContext.Add<t_rs_friendtype>(friendType_db);
        }
        /// <summary>
        /// 删除好友分组
        /// </summary>
        /// <param name="id"></param>
        public void DeleteFriendGroud(string id)
        {
            DBContext.Delete<t_rs_friendtype>(id);
        }
        /// <summary>
        /// 根据UserId,获取他的好友
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public List<FriendDto> GetAllFriend(string userId)
        {
            // The left join keeps friends whose group row is missing, leaving FriendType null for
            // them.
            string sql = @"select  a.*,t.name as FriendType from t_rs_friend a  
                            left join t_rs_friendType t on a.friendTypeID=t.id
                            where a.FromUserId=@FromUserId";

           var data= DBContext.SqlDapper.GetModelList<FriendDto>(sql, new { FromUserId = userId });
            // Every user row is loaded and indexed by Id, so UserInfo is filled with one
            // dictionary lookup per friend rather than a query per friend. Friends with no
            // matching user keep UserInfo unset.
            var users = DBContext.FindAll<t_rs_user>();
            Dictionary<string, t_rs_user> dicUsers = new Dictionary<string, t_rs_user>();
            if (users.Count>0)
            {
                dicUsers = users.ToDictionary(k => k.Id, v => v);
            }

            foreach (var item in data)
            {
                if (dicUsers.ContainsKey(item.UserId))
                {
                    
                    item.UserInfo = AutoMapperHelper.MapTo<UserDto>(dicUsers[item.UserId]);
                }
            }
            return data;
        }

        /// <summary>
        /// 更新备注名
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="friendId"></param>
        /// <param name="remarkName"></param>
        public void UpdateFriendRemarkName(string userId, string friendId, string remarkName)
        {
            // In this method userId is the owner and friendId is the befriended user. The call
            // binds friendId to the UserId column and userId to FromUserId.
            string sql = @"update t_rs_friend
                            set Remark=@Remark
                            where userId=@UserId and FromUserId=@FromUserId";

            DBContext.SqlDapper.ExecuteCommand(sql, new
            {
                userId = friendId,
                Remark= remarkName,
                fromUserId = userId
            });
        }
    }
}

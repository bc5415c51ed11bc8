/*
 * Keeps a local copy of user records, and of the logged-in user's sync timestamps, in MySQL
 * through the injected IMysqlDb context. SynchronUsers upserts a batch of users by Id: users
 * already stored are updated column by column, and the rest are bulk inserted. Profile picture
 * bytes are written on their own by UpdateUsersPic and are never touched by the sync. Each of the
 * four sync-time methods looks up the t_rs_usersynctime row for the logged-in user. It then either
 * updates one timestamp column or inserts a new row that sets only that column.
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
    /// Registered with LifeStyle.Transient against IUserManager. The database context is passed in
    /// through the constructor.
    /// </summary>
    [IocRegister(typeof(IUserManager), LifeStyle.Transient, ComponentType = IocComponentType.Normal)]
    public class UserManager:IUserManager
    {
        private IMysqlDb DBContext;

        public UserManager(IMysqlDb DBContext)
        {
            this.DBContext = DBContext;
        }

        public void SynchronUsers(List<UserDto> users)
        {
            // An empty list does nothing. The Id list feeds an IN query, so every stored user in
            // the batch is loaded in one round trip.
            if (users.Count > 0)
            {
                List<string> ids = users.Select(t => t.Id).ToList();
                var existUsers = DBContext.SqlDapper.GetModelList<t_rs_user>("select * from t_rs_user t " +
                        " where id in @Id", new { Id = ids });
                List<t_rs_user> addUsers = new List<t_rs_user>();
                foreach (var user in users)
                {
                    // Users are matched by exact Id. A matched row gets every synced profile field
                    // copied from the incoming DTO. An unmatched user is mapped to a new entity to
                    // be inserted.
                    var existUser = existUsers.FirstOrDefault(t => t.Id == user.Id);
                    if (existUser != null)
                    {
                        existUser.ModifyTime = user.ModifyTime;
                        existUser.Name = user.Name;
                        existUser.Phone = user.Phone;
                        existUser.Remark = user.Remark;
                        existUser.PicETag = user.PicETag;
                        existUser.Area = user.Area;
                        existUser.BirthDate = user.BirthDate;
                        existUser.Company = user.Company;
                        existUser.Email = user.Email;
                        existUser.Grade = user.Grade;
                        existUser.IDCard = user.IDCard;
                        existUser.Major = user.Major;
                        existUser.Sex = user.Sex;
                        existUser.Promotion = user.Promotion;
                        existUser.Signature = user.Signature;
                    }
                    else
                    {
                        addUsers.Add(user.MapTo<t_rs_user>());
                    }
                }
                // Each loaded row gets its own UPDATE, including rows whose values did not change.
                // The column list here mirrors the fields copied above, so a field added in one
                // place must be added in the other.
                if (existUsers.Count>0)
                {
                    foreach (var item in existUsers)
                    {
                        var sql = @" update t_rs_user set Phone=@Phone,Name=@Name,Remark=@Remark,ModifyTime=@ModifyTime,PicETag=@PicETag 
                ,Area=@Area,BirthDate=@BirthDate,Company=@Company,Email=@Email,Grade=@Grade,IDCard=@IDCard,Major=@Major,Sex=@Sex,Promotion=@Promotion,Signature=@Signature
                where id= @Id";
                        DBContext.SqlDapper.ExecuteCommand(sql, new { Id = item.Id, Phone=item.Phone, Name = item.Name, Remark = item.Remark, ModifyTime = item.ModifyTime, 
                            PicETag = item.PicETag, Area =item.Area , BirthDate = item.BirthDate, Company = item.Company, Email = item.Email, 
                            Grade = item.Grade, IDCard = item.IDCard, Major = item.Major, Sex = item.Sex, Promotion = item.Promotion, Signature = item.Signature });
                    }
                }
                // New users are written in one statement built by BulkInsertSql. For example, with
                // 2 stored users and 3 new ones, the method sends 2 updates and 1 insert.
                if (addUsers.Count > 0)
                {
                    var sql = DBContext.BulkInsertSql(addUsers,"t_rs_user");
                    DBContext.SqlDapper.ExecuteCommand(sql);
                }
            }
        }

        /// <summary>
        /// Only the Ico column is written. The Id is not checked first, so an unknown Id simply
        /// updates no rows.
        /// </summary>
        public void UpdateUsersPic(string id,byte[] picBytes)
        {
            var sql = @" update t_rs_user set Ico=@Ico where id= @Id";
            DBContext.SqlDapper.ExecuteCommand(sql, new { Id =id, Ico = picBytes });
        }

        public List<UserDto> GetUsers()
        {
            var users = DBContext.FindAll<t_rs_user>();
            return users.MapToList<UserDto>();
        }

        /// <summary>
        /// The lookup is keyed on the logged-in user's Id from LoginUserInfo. The update methods
        /// below treat a null result as "no row yet".
        /// </summary>
        public UserSnycTimeDto GetUserSnycTime()
        {
            var sql = "select * from t_rs_usersynctime t " +
                        " where t.userId=@userId";
            var userSnycTime= DBContext.SqlDapper.GetModel<UserSnycTimeDto>(sql, new { userId = LoginUserInfo.GetUserId });
            return userSnycTime;
        }

        /// <summary>
        /// Existence is checked with a separate query before the write. When no row exists, the
        /// inserted row sets only FriendSnycTime and leaves the other timestamps unset.
        /// </summary>
        public void UpdateFirendSnycTime(DateTime FriendSnycTime)
        {
            if (GetUserSnycTime() != null)
            {
                var sql = @" update t_rs_usersynctime set FriendSnycTime=@FriendSnycTime where userId= @userId";
                DBContext.SqlDapper.ExecuteCommand(sql, new { userId = LoginUserInfo.GetUserId, FriendSnycTime = FriendSnycTime });
            }
            else
            {
                t_rs_usersynctime t_Rs_Usersynctime = new t_rs_usersynctime()
                {
                    userId= LoginUserInfo.GetUserId,
                    FriendSnycTime = FriendSnycTime
                };
                DBContext.Add(t_Rs_Usersynctime);
            }
            
        }


        /// <summary>
        /// Uses the same check-then-write pattern as UpdateFirendSnycTime, applied to
        /// MasterSnycTime.
        /// </summary>
        public void UpdateMasterSnycTime(DateTime MasterSnycTime)
        {
            if (GetUserSnycTime() != null)
            {
                var sql = @" update t_rs_usersynctime set MasterSnycTime=@MasterSnycTime where userId= @userId";
                DBContext.SqlDapper.ExecuteCommand(sql, new { userId = LoginUserInfo.GetUserId, MasterSnycTime = MasterSnycTime });
            }
            else
            {
                t_rs_usersynctime t_Rs_Usersynctime = new t_rs_usersynctime()
                {
                    userId = LoginUserInfo.GetUserId,
                    MasterSnycTime = MasterSnycTime
                };
                DBContext.Add(t_Rs_Usersynctime);
            }
           
        }

        /// <summary>
        /// Uses the same pattern for MasterAuthSnycTime. A newly inserted row carries only this
        /// timestamp.
        /// </summary>
        public void UpdateMasterAuthSnycTime(DateTime MasterAuthSnycTime)
        {
            if (GetUserSnycTime() != null)
            {
                var sql = @" update t_rs_usersynctime set MasterAuthSnycTime=@MasterAuthSnycTime  where userId= @userId";
                DBContext.SqlDapper.ExecuteCommand(sql, new { userId = LoginUserInfo.GetUserId, MasterAuthSnycTime = MasterAuthSnycTime });
            }
            else
            {
                t_rs_usersynctime t_Rs_Usersynctime = new t_rs_usersynctime()
                {
                    userId = LoginUserInfo.GetUserId,
                    MasterAuthSnycTime = MasterAuthSnycTime
                };
                DBContext.Add(t_Rs_Usersynctime);
            }
            
        }

        /// <summary>
        /// Uses the same pattern for ScheduleSnycTime. When the row already exists, each of the
        /// four methods changes only its own column.
        /// </summary>
        public void UpdateScheduleSnycTime(DateTime ScheduleSnycTime)
        {
            if (GetUserSnycTime() != null)
            {
                var sql = @" update t_rs_usersynctime set ScheduleSnycTime=@ScheduleSnycTime where userId= @userId";
                DBContext.SqlDapper.ExecuteCommand(sql, new { userId = LoginUserInfo.GetUserId, ScheduleSnycTime = ScheduleSnycTime });
            }
            else
            {
                t_rs_usersynctime t_Rs_Usersynctime = new t_rs_usersynctime()
                {
                    userId = LoginUserInfo.GetUserId,
                    ScheduleSnycTime = ScheduleSnycTime
                };
                DBContext.Add(t_Rs_Usersynctime);
            }
           
        }
    }
}

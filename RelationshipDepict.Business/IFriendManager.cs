/*
 * Declares the friend operations for a user. Friend types and friends can be synchronized
 * together, friends can be added, deleted and listed per user, and friend groups and remark names
 * can be managed. Friends are addressed either by a friend record id or by the pair of a user id
 * and the friend's user id.
 */
using System.Collections.Generic;
using RelationshipDepict.Dto;
using RelationshipDepict.Data;
using Miverio.IA.Infrastructure.Core;

namespace RelationshipDepict.Business
{
    public interface IFriendManager
    {
        bool SynchronFriends(List<FriendTypeDto> friendTypes, List<FriendDto> friendDtos, string userId);

        List<FriendTypeDto> GetFriendTypes(string userId);

        /// <summary>
        /// 添加好友
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        FriendDto AddFriend(FriendDto dto);

        void DeleteFriend(string friendId);
        List<FriendDto> GetAllFriend(string userID);

        /// <summary>
        /// 更改好友类型
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="friendTypeID"></param>
        /// <param name="fromUserId"></param>
        void UpdateFriendGroud(string userId, string friendTypeID, string fromUserId);

        /// <summary>
        /// Finds the friendship by both user ids rather than by a friend record id, unlike
        /// DeleteFriend.
        /// </summary>
        void DeleteFriendByUserIdAndFromUserId(string userId, string fromUserId);

        /// <summary>
        /// 添加组信息
        /// </summary>
        /// <param name="id">自己的用户id</param>
        /// <param name="fromUserId">好友的用户id</param>
        /// <param name="friendType">好友组的名称</param>
        /// <param name="canEditAndDelete"></param>
        void AddFriendGroud(string id, string fromUserId, string friendType, bool canEditAndDelete);

        void DeleteFriendGroud(string id);

        void UpdateFriendRemarkName(string userId,string friendId,string remarkName);
    }
}

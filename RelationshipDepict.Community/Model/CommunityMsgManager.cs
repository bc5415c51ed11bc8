/*
 * Fetches diagram reminder notices once per Start call. A pool task posts the product version,
 * with an authorization header built from the user's access token, to the community reminder
 * endpoint. A non-empty result list is handed to AllFinishAct, and errors are logged and
 * swallowed.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Windows;
using Miverio.IA.LogService.LogLocal;
using Miverio.IA.WebApiClient;
using Newtonsoft.Json.Linq;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Community;
using RelationshipDepict.Interface;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RelationshipDepict.Community.Model
{
    public class CommunityMsgManager
    {
        /// <summary>
        /// Receives the List&lt;WPFNotifyRemindOutputDto&gt; as an object. It is called
        /// asynchronously through BeginInvoke, off the UI thread, so handlers must marshal any UI
        /// work. When unset, the result is dropped.
        /// </summary>
        public Action<object>? AllFinishAct;

        public void Start()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    WepApiBaseDto dto = new WepApiBaseDto();
                    dto.Version = SystemContext.Product.Version;
                    Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();
                    keyValuePairs.Add("Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken));
                    var result = WebApiClient.Post<List<WPFNotifyRemindOutputDto>>("Community/api/services/app/Diagrams/DiagramsNotifyRemind", new Dictionary<string, object>(), dto, headers: keyValuePairs, url: "");

                    if (result != null && result.Count > 0)
                    {
                        // Called only when the list is non-null and non-empty, so "no reminders"
                        // produces no callback at all.
                        AllFinishAct?.BeginInvoke(result, null, null);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.CatchAndLog(ex);
                }
            });
        }
    }
}

/*
 * Builds the file service endpoint strings by resolving the upload and download paths against one
 * base server URL; the connection factory methods pass them along.
 */
using System;

namespace Miverio.IA.Client.Controls.Attachment
{
    class ServiceConsts
    {
        public ServiceConsts()
        {

        }
        public static readonly string ServerUrl = "http://localhost";

        public static readonly string FileServerUrl = ServerUrl;

        public static readonly string FileServerUrl3 = new Uri(new Uri(ServerUrl), "/FileService.svc/upload").ToString();

        public static readonly string FileServerUrl2 = new Uri(new Uri(ServerUrl), "/FileService.svc/download").ToString();









    }





}

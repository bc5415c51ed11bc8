/*
 * Checks the map and web API clients against a local HttpListener on the "amapservice" address.
 * The listener answers every request with the JSON the test last put in `answer` and records the
 * requested URL in `asked`, so each test sets the answer, makes one call, then checks both the
 * request and the parsed result. The upload tests drive the storage manager twice: once against a
 * port with nothing behind it, and once against an in-process listener. That listener holds the
 * HEAD request on a gate, which lets a second StartUpload be tried while the first is still busy.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Aliyun.OSS.Common;
using Miverio.IA.Client.MapSuite.Models.AMapResponses;
using Miverio.IA.Client.MapSuite.Services;
using Miverio.IA.Infrastructure.Core.Exceptions;
using Miverio.IA.WebApiClient;
using Telerik.Windows.Controls.Map;
using Xunit;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// Miverio.IA.Client.MapSuite: the map client asks the map service named by the "amapservice" setting; here a listener on that address
    /// answers with a fixed JSON answer.
    /// </summary>
    public class WebApiMapTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test and disposes it afterwards, so each test
        /// starts and closes its own listener on the same prefix.
        /// </summary>
        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Read by Serve on every request, so it must be assigned before the client call it is
        /// meant for; a test that sets nothing gets an empty JSON object.
        /// </summary>
        private string answer = "{}";
        /// <summary>
        /// Set before the response is written, so by the time the awaited client call returns it
        /// holds that call's URL.
        /// </summary>
        private Uri asked;

        public WebApiMapTests()
        {
            // HttpListener prefixes must end in "/"; trimming first means a setting with or
            // without a trailing slash yields one prefix with a single slash.
            listener.Prefixes.Add(ConfigurationManager.AppSettings["amapservice"].TrimEnd('/') + "/");
            listener.Start();
            // The loop is not awaited; Start has already made the listener accept connections, so
            // requests made before the loop reaches GetContextAsync wait in the queue.
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // Only one request is handled at a time; the next one waits until this
                    // response is closed.
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    // Dispose closes the listener, which faults the pending GetContextAsync;
                    // returning here ends the loop without an unobserved error.
                    return;
                }
                asked = context.Request.Url;
                var body = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentType = "application/json; charset=utf-8";
                // The length is set before any byte is written, so the client gets a fixed-length
                // body.
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            // Closing ends the serve loop through the exception above and releases the prefix for
            // the next test instance.
            listener.Close();
        }

        [Fact]
        public async Task SearchPlace_ParsesTheAnswerIntoPlaces()
        {
            // Two places, the second without a "type" field, so parsing must tolerate a missing
            // property.
            answer = "{\"status\":\"1\",\"info\":\"OK\",\"infocode\":\"10000\",\"count\":\"2\",\"pois\":["
                + "{\"id\":\"B000A60DA1\",\"name\":\"天安门\",\"location\":\"116.397455,39.909187\",\"type\":\"风景名胜\",\"pname\":\"北京市\",\"cityname\":\"北京市\",\"adname\":\"东城区\",\"address\":\"东长安街\"},"
                + "{\"id\":\"B000A83M61\",\"name\":\"天安门广场\",\"location\":\"116.397827,39.903740\",\"pname\":\"北京市\",\"cityname\":\"北京市\",\"adname\":\"东城区\",\"address\":\"东城区\"}]}";

            AMapPoisPlaceResponse response = await AMapClient.Instance.SearchPlaceByKeywordsAsync("天安门");

            // The keyword search must go to this path and ask for 25 results per page.
            Assert.Equal("/v5/place/text", asked.AbsolutePath);
            Assert.Contains("page_size=25", asked.Query);
            // The string infocode "10000" must come back as the OK enum value.
            Assert.Equal(AMapInfoCode.OK, response.infocode);
            Assert.Equal(new[] { "天安门", "天安门广场" }, response.pois.ConvertAll(p => p.name));
            Assert.Equal("116.397455,39.909187", response.pois[0].location);
            Assert.Equal("东城区", response.pois[1].adname);
        }

        /// <summary>
        /// The component values are raw JSON fragments, either a quoted string or [], because the
        /// service sends an empty array in place of a missing value.
        /// </summary>
        [Theory]
        // street and number found: the detail is what follows the number
        [InlineData("浙江省杭州市西湖区西溪街道文三路100号杭州大厦", "\"浙江省\"", "\"杭州市\"", "\"文三路\"", "\"100号\"", "杭州大厦")]
        // a municipality: city, street and number come as [] and are left out of the prefix
        [InlineData("北京市东城区东华门街道天安门", "\"北京市\"", "[]", "[]", "[]", "天安门")]
        public async Task ReverseGeocoding_SplitsDescriptionFromDetail(string formatted, string province, string city, string street, string number, string detail)
        {
            // District and township are chosen to match the formatted address, by whether it
            // starts with the municipality's name.
            string district = formatted.StartsWith("北京") ? "东城区" : "西湖区";
            string township = formatted.StartsWith("北京") ? "东华门街道" : "西溪街道";
            answer = "{\"status\":\"1\",\"info\":\"OK\",\"infocode\":\"10000\",\"regeocode\":{\"formatted_address\":\"" + formatted + "\","
                + "\"addressComponent\":{\"province\":" + province + ",\"city\":" + city + ",\"district\":\"" + district + "\",\"township\":\"" + township + "\","
                + "\"building\":{\"name\":[]},\"streetNumber\":{\"street\":" + street + ",\"number\":" + number + "}}}}";

            // Location is built latitude first, but the query must carry longitude first:
            // (39.909187, 116.397455) has to become "location=116.397455,39.909187".
            var result = await AMapClient.Instance.ReverseGeocodingAsync(new Location(39.909187, 116.397455));

            Assert.Equal("/v3/geocode/regeo", asked.AbsolutePath);
            Assert.Contains("location=116.397455,39.909187", asked.Query);
            // The result pairs the full formatted address with its detail part, e.g. the first row
            // expects the text after "100号".
            Assert.Equal(Tuple.Create(formatted, detail), result);
        }

        [Fact]
        public async Task ReverseGeocoding_GivesNullWhenTheServiceRefuses()
        {
            // Status "0" with a non-OK infocode is how the service refuses a call.
            answer = "{\"status\":\"0\",\"info\":\"INVALID_USER_KEY\",\"infocode\":\"10001\"}";

            // The refusal must come back as null, not as an exception.
            Assert.Null(await AMapClient.Instance.ReverseGeocodingAsync(new Location(39.9, 116.4)));
        }

        [Fact]
        public void WebApiRequest_GivesTheDefaultWhenASuccessfulCallHasNoResult()
        {
            // The envelope reports success but carries a null Result.
            answer = "{\"Result\":null,\"Success\":true}";

            // The listener's address serves as the web API base here, and the expected value is
            // default(List<string>), which is null.
            Assert.Null(WebApiClient.Request<List<string>>("api/services/app/Test/Get", null, null, ConfigurationManager.AppSettings["amapservice"]));
        }
    }

    /// <summary>
    /// Miverio.IA.WebApiClient: publishing uploads to the object storage named by the web site; its server can't be had here (stand-in
    /// client: unreachable).
    /// </summary>
    public class OssUploadTests
    {
        /// <summary>
        /// No server listens on the port given to the manager, so the upload fails at its first
        /// request.
        /// </summary>
        [Fact]
        public void StartUpload_FailsWhenStorageIsUnreachableAndFreesTheManager()
        {
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, new byte[250 * 1024]);
            // The credentials expire an hour from now, so the manager does not treat them as
            // expired.
            var manager = new OSSManager("id", "secret", "token", "http://127.0.0.1:5002", "bucket", DateTime.Now.AddHours(1));

            var error = Assert.Throws<OssException>(() => manager.StartUpload(file, "diagrams/cover/a.png"));

            Assert.NotEqual("NotSuchUpload", error.ErrorCode);
            // After a failed start the manager must report idle, so a later StartUpload is not
            // refused as busy.
            Assert.False(manager.IsWorking());
            File.Delete(file);
        }

        /// <summary>
        /// A storage on a free port of this machine: HEAD finds no object (after the gate opens), a multipart upload
        /// starts, and every part is refused as an upload that was aborted (what StopUpload leaves behind).
        /// </summary>
        private static HttpListener AbortedUploadStorage(out string address, ManualResetEventSlim asked, ManualResetEventSlim gate)
        {
            // Binding to port 0 makes the OS pick a free port; it is read and released, then given
            // to the HttpListener.
            var port = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            port.Start();
            address = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port;
            port.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add(address + "/");
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await listener.GetContextAsync();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    string body = "";
                    // The HEAD check runs first; setting `asked` tells the test the upload is
                    // under way, and waiting on the gate holds it there. Because this loop serves
                    // one request at a time, every other request queues behind it.
                    if (context.Request.HttpMethod == "HEAD")
                    {
                        asked.Set();
                        gate.Wait(TimeSpan.FromSeconds(30));
                        // A 404 on HEAD means the object is absent, so the client goes on to start
                        // a multipart upload.
                        context.Response.StatusCode = 404;
                    }
                    else if (context.Request.Url.Query == "?uploads")
                    {
                        body = "<InitiateMultipartUploadResult><UploadId>u1</UploadId></InitiateMultipartUploadResult>";
                    }
                    else
                    {
                        // Every other request, meaning each part, gets the error a client sees for
                        // an aborted upload.
                        context.Response.StatusCode = 404;
                        body = "<Error><Code>NoSuchUpload</Code><Message>aborted</Message></Error>";
                    }
                    // For HEAD the body is empty, so the declared length is zero.
                    var bytes = Encoding.UTF8.GetBytes(body);
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
            return listener;
        }

        [Fact]
        public void StartUpload_RefusedSecondCallLeavesTheRunningUploadBusy()
        {
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, new byte[250 * 1024]);
            using (var gate = new ManualResetEventSlim(false))
            using (var asked = new ManualResetEventSlim(false))
            {
                var listener = AbortedUploadStorage(out string address, asked, gate);
                try
                {
                    var manager = new OSSManager("id", "secret", "token", address, "bucket", DateTime.Now.AddHours(1));
                    // The first upload runs on a pool thread because it blocks inside the HEAD
                    // request until the gate opens.
                    var first = Task.Run(() => manager.StartUpload(file, "diagrams/cover/a.png"));
                    // Waiting for the HEAD guarantees the first upload is running before the
                    // second call is made.
                    Assert.True(asked.Wait(TimeSpan.FromSeconds(30)));

                    // A second start while one is running must be refused with MiverioException.
                    Assert.Throws<MiverioException>(() => manager.StartUpload(file, "diagrams/cover/b.png"));
                    // The refusal must not reset the running upload's busy state.
                    Assert.True(manager.IsWorking());

                    // Once the gate opens, HEAD returns 404, the multipart upload starts, and its
                    // parts are refused as aborted.
                    gate.Set();
                    // Result blocks until the first upload ends; the test expects null for an
                    // upload that ended as aborted.
                    Assert.Null(first.Result);
                    Assert.False(manager.IsWorking());
                }
                finally
                {
                    // Opening the gate again here keeps a failed assertion before the normal Set
                    // from leaving the serve loop stuck for up to 30 seconds.
                    gate.Set();
                    listener.Close();
                    File.Delete(file);
                }
            }
        }
    }
}

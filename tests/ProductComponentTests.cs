/*
 * Checks Manager.QueryProductComponent, which downloads a cloud configuration and picks a
 * component mask for an endpoint, model and serial number, saving it under product/conponent. The
 * nested Cloud class is a local HTTP server at the configuration address. The constructor starts
 * the app and writes the server's URL to the CloudConfigAddress setting, and Dispose closes the
 * server. Tests change Cloud's Body and Status to shape its replies and read its request count. A
 * serial match wins over a model pattern, and a model pattern wins over the endpoint default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Evritra.Voice.Common;
using Evritra.Voice.VoiceEngine.Setting;
using Xunit;
using static Evritra.Voice.VoiceViewModel.Tests.Host;

namespace Evritra.Voice.VoiceViewModel.Tests
{
    [Collection("App")]
    public class ProductComponentTests : IDisposable
    {
        // cn: default 0x100|2|8 = 266; model T1x: 0x20|0x40|1|4 = 101; serial SN-1: 0x10|0x200|1|2 = 531.
        private const string Config = @"{'endpoint':[
            {'location':'us','displayname':'United States','defaultcomponent':{'wov':'ff'}},
            {'location':'cn','displayname':'China',
             'defaultcomponent':{'wov':'100','keyword':'0','recognition':'false','translation':'true','subtitle':'true'},
             'component':[{'products':['T1[0-9]'],'wov':'20','keyword':'40','recognition':'true','voiceinput':'True'}],
             'specified':[{'devices':['SN-1'],'wov':'10','keyword':'200','recognition':'true','translation':'true'}]}]}";

        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own server with a
        /// request count starting at 0.
        /// </summary>
        private readonly Cloud _cloud = new Cloud();

        public ProductComponentTests()
        {
            Start();
            ClientConfigManager.Instance.Write("setting", "CloudConfigAddress", _cloud.Url);
        }

        public void Dispose() => _cloud.Dispose();

        private static string Saved => ClientConfigManager.Instance.Read("product", "conponent");

        private static uint Query(string endpoint, string model, string sn) => Manager.QueryProductComponent(endpoint, model, sn);

        [Fact]
        public void StartWithCnRecordsEndpointsAndSavesComponent()
        {
            // Starting with EndPoint=cn downloads once at startup. It records each endpoint's
            // location and display name as a product language and saves the cn default of 266.
            Start(null, true, "EndPoint=cn", "CloudConfigAddress=" + _cloud.Url);

            Assert.Equal(1, _cloud.Requests);
            Assert.Equal(new[] { "us United States", "cn China" }, ProductLanguages());
            Assert.Equal("266", Saved);
        }

        [Fact]
        public void SerialMatchBeatsModelMatchWhichBeatsEndpointDefault()
        {
            // The serial match ignores case, so sn-1 hits SN-1 and gives 531. SN-2 falls through
            // to the T1[0-9] model entry, and X1 matches nothing, falling back to the default.
            Assert.Equal(531u, Query("cn", "T15", "sn-1"));
            Assert.Equal(101u, Query("cn", "T15", "SN-2"));
            Assert.Equal(266u, Query("cn", "X1", "SN-2"));
        }

        [Fact]
        public void ModelPatternIsAWholeStringCaseInsensitiveRegex()
        {
            // t17 matches T1[0-9] ignoring case. T15s and AT15 do not, because the pattern must
            // cover the whole model string.
            Assert.Equal(101u, Query("cn", "t17", ""));
            Assert.Equal(266u, Query("cn", "T15s", ""));
            Assert.Equal(266u, Query("cn", "AT15", ""));
        }

        [Fact]
        public void TextAroundTheJsonIsCutAway()
        {
            // The JSON is wrapped in config( and ); yet the cn default is still found.
            _cloud.Body = "config(" + Config + ");\n";
            Assert.Equal(266u, Query("cn", "X1", ""));
        }

        [Fact]
        public void FailedDownloadOrABodyWithoutJsonReturnsTheSavedValueAndLeavesIt()
        {
            // A 500 reply after a single request, and then a 200 reply with no JSON, both return
            // the saved 42 and leave it as it was.
            ClientConfigManager.Instance.Write("product", "conponent", "42");
            _cloud.Status = 500;
            Assert.Equal(42u, Query("cn", "T15", "SN-1"));
            Assert.Equal(1, _cloud.Requests);
            Assert.Equal("42", Saved);

            _cloud.Status = 200;
            _cloud.Body = "service under maintenance";
            Assert.Equal(42u, Query("cn", "T15", "SN-1"));
            Assert.Equal("42", Saved);
        }

        [Fact]
        public void OtherEndpointReturnsZeroAndSavesZero()
        {
            // The us endpoint makes no request and overwrites the saved 42 with 0.
            ClientConfigManager.Instance.Write("product", "conponent", "42");
            Assert.Equal(0u, Query("us", "T15", "SN-1"));
            Assert.Equal(0, _cloud.Requests);
            Assert.Equal("0", Saved);
        }

        private static List<string> ProductLanguages()
        {
            var languages = VoicePropertyManager.Instance.ProductLanguages;
            // The list is copied while locked on itself, turning each entry into "ID Name" so it
            // can be compared with the expected pairs.
            lock (languages)
            {
                return languages.Select(l => l.ID + " " + l.Name).ToList();
            }
        }

        /// <summary>
        /// The cloud config server: answers every request with Body and Status.
        /// </summary>
        private sealed class Cloud : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            private int _requests;

            public Cloud()
            {
                // Binding to port 0 lets the operating system choose a free loopback port, which
                // HttpListener takes once the probe has stopped.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
                probe.Stop();
                _listener.Prefixes.Add(Url);
                _listener.Start();
                // A background thread cannot keep the test process alive after the tests end.
                new Thread(Serve) { IsBackground = true }.Start();
            }

            public string Url { get; }

            /// <summary>
            /// Body and Status are volatile, so the serving thread sees changes a test makes
            /// between requests.
            /// </summary>
            public volatile string Body = Config;

            public volatile int Status = 200;

            /// <summary>
            /// Read with Volatile because the serving thread increments the count with Interlocked.
            /// </summary>
            public int Requests => Volatile.Read(ref _requests);

            public void Dispose() => _listener.Close();

            private void Serve()
            {
                try
                {
                    while (true)
                    {
                        // GetContext blocks until a request arrives. Body and Status are read for
                        // each request, so a change applies to the next reply.
                        var context = _listener.GetContext();
                        Interlocked.Increment(ref _requests);
                        var body = Encoding.UTF8.GetBytes(Body);
                        context.Response.StatusCode = Status;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    // Closed: the test is over.
                }
            }
        }
    }
}

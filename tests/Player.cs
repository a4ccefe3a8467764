using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using DalraVo.GDPRService;
using DalraVo.TransportLayer;
using GDPRServer;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TransportLayerTests
{
    /// <summary>
    /// Starts the game as a device would: each Start is a new process on the same device, so every
    /// static of the project, the stand-ins and the scene begins anew while saved data stays.
    /// </summary>
    public sealed class Player : IDisposable
    {
        public const string ApiKey = "example-api-key";

        private readonly StringWriter output = new StringWriter();
        private readonly TextWriter console = Console.Out;
        private readonly string dataPath = Path.Combine(Path.GetTempPath(), "tl-tests-" + Guid.NewGuid().ToString("N"));
        private string advertisingId = "38400000-8cf0-11bd-b23e-10b96e40000d";

        public GdprServer Server { get; private set; }
        public TransportLayer Layer { get; private set; }

        public Player()
        {
            Console.SetOut(TextWriter.Synchronized(output));
        }

        /// <summary>What the project and the stand-ins printed so far.</summary>
        public string Output
        {
            get { return output.ToString(); }
        }

        /// <summary>How often the text was printed.</summary>
        public int Count(string text)
        {
            return (Output.Length - Output.Replace(text, string.Empty).Length) / text.Length;
        }

        public Player WithoutAdvertisingId()
        {
            advertisingId = null;
            return this;
        }

        public Player WithServer(bool compliant, string apiKey = ApiKey)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new GdprServer(port, apiKey, compliant, "Server terms v1", "Server privacy v1");
            Server.Start();
            return this;
        }

        /// <summary>Starts the game anew; with gdpr the GDPRService object is in the scene too.</summary>
        public Player Start(bool gdpr = true, Action<TransportLayer> configure = null)
        {
            foreach (Assembly assembly in new[] { typeof(MonoBehaviour).Assembly, typeof(TransportLayer).Assembly, typeof(Scene).Assembly })
            {
                Restart(assembly);
            }
            Application.persistentDataPath = dataPath;
            Application.advertisingId = advertisingId;
            if (Server != null)
            {
                UnityWebRequest.hostMap["gdpr.studio.example"] = "http://127.0.0.1:" + Server.Port;
            }

            GDPRService service = gdpr ? Scene.BuildGDPRService() : null;
            Layer = Scene.BuildTransportLayer(service == null ? null : service.gameObject);
            if (configure != null)
            {
                configure(Layer);
            }
            if (service != null)
            {
                service.gameObject.SetActive(true);
            }
            Layer.gameObject.SetActive(true);
            StandInHost.Frame(0.1f);
            return this;
        }

        /// <summary>Runs frames until the condition holds; fails after ten seconds.</summary>
        public void Until(Func<bool> condition)
        {
            Assert.True(StandInHost.RunUntil(condition, 10), "timed out; output:\n" + Output);
        }

        /// <summary>Waits for the dialogs to show the text, then presses the button labelled with it.</summary>
        public void Press(string label)
        {
            Until(() => Scene.Tap(label));
        }

        /// <summary>Accepts the terms, then the privacy policy, and waits until the server has the consent.</summary>
        public void AcceptTermsAndConsent()
        {
            Press("Accept");
            Press("Accept");
            Until(() => Server.Records.Count == 1);
        }

        public void Dispose()
        {
            Console.SetOut(console);
            if (Server != null)
            {
                Server.Stop();
            }
            if (Directory.Exists(dataPath))
            {
                Directory.Delete(dataPath, true);
            }
        }

        /// <summary>Gives every static field of the assembly its first value, as a new process would.</summary>
        private static unsafe void Restart(Assembly assembly)
        {
            Type[] types = assembly.GetTypes().Where(t => !t.Name.Contains('<') && !t.IsGenericTypeDefinition)
                .OrderBy(t => t == typeof(TransportLayer)).ToArray();
            foreach (Type type in types)
            {
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            }
            foreach (Type type in types)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsLiteral && !field.IsInitOnly)
                    {
                        field.SetValue(null, null);
                    }
                }
            }
            foreach (Type type in types.Where(t => t.TypeInitializer != null))
            {
                // The runtime runs a type initializer once; its code is called directly to run it again.
                ((delegate*<void>)type.TypeInitializer.MethodHandle.GetFunctionPointer())();
            }
        }
    }
}

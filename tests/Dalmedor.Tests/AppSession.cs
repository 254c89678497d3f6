using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Android.App;
using Dalmedor.PortalServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Dalmedor.Tests
{
    /// <summary>
    /// The portal stand-in on a free loopback port, seeded anew, and a new phone pointed at it
    /// with the app launched from its Android head.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        private readonly WebApplication portal;
        private readonly TextWriter error = Console.Error;

        public AppSession(bool playServices = true)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Domain = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/";
            listener.Stop();
            portal = Portal.Build(new[] { "--urls", Domain });
            portal.StartAsync().Wait();
            Environment.SetEnvironmentVariable("DALMEDOR_DOMAIN", Domain);
            Console.SetError(Telemetry);
            Phone = new Phone(typeof(Droid.MainActivity).Assembly, playServices);
            Phone.Launch();
        }

        public string Domain { get; }

        public Phone Phone { get; }

        public Store Store => portal.Services.GetRequiredService<Store>();

        /// <summary>
        /// What the app wrote to standard error: the App Center stand-in's lines among it.
        /// </summary>
        public StringWriter Telemetry { get; } = new StringWriter();

        public string Do(params string[] commands)
        {
            var screen = string.Empty;
            foreach (var command in commands)
            {
                screen = Phone.Execute(command);
            }

            return screen;
        }

        public string LogIn() => Do("type Gebruikersnaam jan", "type Wachtwoord welkom01", "tap Inloggen");

        public void Dispose()
        {
            Phone.Dispose();
            portal.StopAsync().Wait();
            Console.SetError(error);
        }
    }
}

/*
 * Hosts Service1 as an HTTP web service at a given address, used by both Main and the tests.
 */
using System;
using System.ServiceModel.Web;
using System.Threading;

namespace FCMWebService
{
    public class Program
    {
        public static WebServiceHost Open(string address)
        {
            WebServiceHost host = new WebServiceHost(typeof(Service1), new Uri(address));
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "http://localhost:8080/Service1.svc";
            Open(address);
            Console.WriteLine(address);
            // Open returns at once, so the main thread sleeps forever to keep the process alive.
            Thread.Sleep(Timeout.Infinite);
        }
    }
}

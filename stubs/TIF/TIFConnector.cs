// Stand-in for the SALEM/TIF connector library (TIF.Connector.Net, .Net.Document, .Net3), which
// can't be had here. It only lets the program's TIFConnector start and stop: no messages go
// anywhere.
namespace TIF.Connector.Net
{
    public static class DapiConnector
    {
        /// <summary>0 = ok.</summary>
        public static int InitConnector()
        {
            return 0;
        }

        public static void ReleaseConnector()
        {
        }
    }
}

namespace TIF.Connector.Net.Document
{
    public class DapiClient
    {
        public string ConfigPath { get; private set; }

        public DapiClient(string configPath)
        {
            ConfigPath = configPath;
        }

        public void ReleaseDapiClient()
        {
        }
    }
}

namespace TIF.Connector.Net3
{
    public class InvocationClientFactory
    {
        public static InvocationClientFactory NewInstance()
        {
            return new InvocationClientFactory();
        }

        public InvocationClient NewInvocationClient(string configPath)
        {
            return new InvocationClient(configPath);
        }
    }

    public class InvocationClient
    {
        public string ConfigPath { get; private set; }

        public InvocationClient(string configPath)
        {
            ConfigPath = configPath;
        }
    }
}

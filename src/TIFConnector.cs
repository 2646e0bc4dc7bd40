using System;
using System.Configuration;

// .NET Framework TIF Connector library
using TIF.Connector.Net;			// TIF base interface
using TIF.Connector.Net.Document;
using TIF.Connector.Net3;

using log4net;

namespace cz.belletix.isor.Frame
{
	public class TIFConnector
	{
		public TIFConnector()
		{
		}

		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Cesta ke konfiguračnímu souboru pro SALEM TIF třetí verze
		/// </summary>
		private static string configPath = string.Empty;
		/// <summary>
		/// Mód provozování komunikace s SALEM
		/// </summary>
		public static SALEM_Mode salemMode = SALEM_Mode.operational;
		/// <summary>
		/// The numeric values are read from configuration through Convert.ToInt32, so changing them
		/// changes the meaning of existing settings.
		/// </summary>
		public enum SALEM_Mode
		{
			operational = 0,
			/// <summary>
			/// donothing skips both creating and releasing the DAPI connector and client.
			/// </summary>
			donothing = 1,
			message = 2
		}
		/// <summary>
		/// Chybová hláška inicializace spojení se SALEM
		/// </summary>
		public static string initError = string.Empty;
		/// <summary>
		/// Objekt klienta pro komunikaci s SALEM
		/// </summary>
		public static DapiClient client = null;

		#region TIF

		/// <summary>
		/// Cesta ke konfiguračnímu souboru pro klienta TIF
		/// </summary>
		private static string TIFConfigPath = string.Empty;
		/// <summary>
		/// Povolení komunikace s TIF
		/// </summary>
		public static bool TIFOn = false;
		/// <summary>
		/// Chybová hláška inicializace spojení s TIF
		/// </summary>
		public static string TIFInitError = string.Empty;
		/// <summary>
		/// Objekt klienta pro komunikaci s TIF
		/// </summary>
		private static InvocationClientFactory invocClientFactory = null;
		public static InvocationClient invocClient = null;

		#endregion

		/// <summary>
		/// Globální inicializace pro komunikaci s SALEM i TIF
		/// </summary>
		public static void InitTIFConnector()
		{
			// A missing key leaves configPath null, and that null is passed to DapiClient
			// unchecked.
			configPath = ConfigurationManager.AppSettings["SALEM_Config"];
			var mode = ConfigurationManager.AppSettings["SALEM_Mode"];
			if (!string.IsNullOrEmpty(mode))
			{
				// A value that is not a number throws a FormatException here, and init stops
				// before the TIF settings are read. An integer outside the enum is accepted and
				// treated like operational, because only donothing is checked.
				salemMode = (SALEM_Mode)Convert.ToInt32(mode);
			}
			TIFConfigPath = ConfigurationManager.AppSettings["TIF_Config"];
			var tifEnabled = ConfigurationManager.AppSettings["TIF_On"];
			if (!string.IsNullOrEmpty(tifEnabled))
			{
				// Accepts only "True" or "False" in any case; any other text throws. An empty
				// value keeps the previous TIFOn.
				TIFOn = Convert.ToBoolean(tifEnabled);
			}

			// Inicializace TIF client
			InitConnector();
		}

		public static void DestroyTIFConnector()
		{
			// Uvolnění TIF client
			DestroyConnector();
		}

		/// <summary>
		/// Inicializace TIF client
		/// </summary>
		private static void InitConnector()
		{
			// Init errors are only logged and stored, never thrown, so callers must inspect
			// initError and TIFInitError.
			if (salemMode != SALEM_Mode.donothing)
			{
				// load the config file and initialize the connector 
				if (DapiConnector.InitConnector() != 0)
				{
					initError = "Nepodarilo se inicializovat Dapi connector.";
					log.Error(initError);
				}
				else
				{
					// create an instance of DapiClient class, and pass it the absolute path of the configuration file
					client = new DapiClient(configPath);
					// A constructor call never returns null, so this branch cannot run; failures
					// surface as exceptions, which are not caught here.
					if (client == null)
					{
						initError = "Nepodarilo se inicializovat Dapi client.";
						log.Error(initError);
					}
					else
					{
						log.Error("DapiConnector a DapiClient pro SALEM uspesne inicializovan.");
					}
				}
			}
			
			// A TIF failure is caught, unlike the DAPI path, so the application can start without
			// TIF.
			if (TIFOn)
			{
				try
				{
					// Třetí verze konektoru TIF
					invocClientFactory = InvocationClientFactory.NewInstance();
					invocClient = invocClientFactory.NewInvocationClient(TIFConfigPath);
					log.Error("InvocationClient uspesne inicializovan.");
				}
				catch (Exception exc)
				{
					TIFInitError = "Nepodarilo se inicializovat InvocationClient.";
					log.Error(exc);
				}

			}
		}

		private static void DestroyConnector()
		{
			// The mode is read at release time, so a mode changed after init can skip releasing a
			// connector that was created.
			if (salemMode != SALEM_Mode.donothing)
			{
				//----- Uvolnìní inicializace DapiClient -----
				if (client != null)
				{
					client.ReleaseDapiClient();
				}

				//----- Uvolnìní inicializace DapiConnector -----
				DapiConnector.ReleaseConnector();

			}

		}


	}
}

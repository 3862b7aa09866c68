/*
 * Stand-in for the Windows service manager as BBVssExchange's restore reaches Exchange's information
 * store (MSExchangeIS) through System.ServiceProcess.ServiceController, which Mono does not
 * implement. A service of the stand-in Exchange server is an element of its XML file,
 *
 *   <Service Name="MSExchangeIS" Status="Running" />
 *
 * under <ExchangeServer>; a service the file does not name runs (Exchange's services run while the
 * server is up). Start and Stop change the status in the file at once, so a wait for the status
 * they lead to ends at once. Only the members BBVssExchange calls.
 */
using System.Threading;
using System.Xml;
using ExchangeStandIn;

namespace System.ServiceProcess
{
	public enum ServiceControllerStatus
	{
		Stopped = 1,
		StartPending = 2,
		StopPending = 3,
		Running = 4,
		ContinuePending = 5,
		PausePending = 6,
		Paused = 7
	}

	public class ServiceController
	{
		public ServiceController(string name)
		{
			ServiceName = name;
		}

		public string ServiceName { get; }

		public ServiceControllerStatus Status
		{
			get
			{
				XmlElement service = (XmlElement)ExchangeServer.Load().SelectSingleNode("/ExchangeServer/Service[@Name='" + ServiceName + "']");
				return service == null ? ServiceControllerStatus.Running
					: (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), service.GetAttribute("Status"));
			}
		}

		public void Start()
		{
			SetStatus(ServiceControllerStatus.Running);
		}

		public void Stop()
		{
			SetStatus(ServiceControllerStatus.Stopped);
		}

		public void Close()
		{
		}

		public void WaitForStatus(ServiceControllerStatus desiredStatus)
		{
			while (Status != desiredStatus)
				Thread.Sleep(250);
		}

		void SetStatus(ServiceControllerStatus status)
		{
			XmlDocument server = ExchangeServer.Load();
			XmlElement service = (XmlElement)server.SelectSingleNode("/ExchangeServer/Service[@Name='" + ServiceName + "']");
			if (service == null)
			{
				service = server.CreateElement("Service");
				service.SetAttribute("Name", ServiceName);
				server.DocumentElement.AppendChild(service);
			}
			service.SetAttribute("Status", status.ToString());
			ExchangeServer.Save(server);
		}
	}
}

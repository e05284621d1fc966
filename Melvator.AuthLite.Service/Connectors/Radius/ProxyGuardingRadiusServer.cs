/*
 * RADIUS server base that saves the Proxy-State attributes of each incoming packet and puts them
 * back on outgoing replies. ProcessRadiusPacketBuffer stores them as a read-only list in one
 * instance field, then passes the packet to the subclass's ProcessGuardedRadiusPacketBuffer.
 * AsyncBeginSerializeAndSend appends whatever list was saved last. That list is null until a
 * packet has been processed.
 */
namespace Melvator.AuthLite.Service.Connectors.Radius
{
	using System;
	using System.Collections.Generic;
	using Clutch.Radius;
	using Clutch.Radius.Common;
	using log4net;
	using Melvator.AuthLite.Service;

	public abstract class ProxyGuardingRadiusServer : RadiusServer
	{
		private readonly static ILog log = LogManager.GetLogger(typeof(ProxyGuardingRadiusServer));

		IList<RadiusAttribute> proxyStateAttributes;

		protected IList<RadiusAttribute> ProxyStateAttributes
		{
			get { return proxyStateAttributes; }
		}

		protected ProxyGuardingRadiusServer(int port, int bufferCount, string serviceName) : base(port, bufferCount, serviceName)
		{
		}

		protected override void ProcessRadiusPacketBuffer(RadiusPacketBuffer buffer)
		{
			proxyStateAttributes = buffer.Attributes.FindAll(
				delegate(RadiusAttribute a) { return a.AttributeType == RadiusAttributeType.ProxyState; }
			).AsReadOnly();

			log.DebugFormat("Saving {0} Proxy-State attributes.", proxyStateAttributes.Count);

			ProcessGuardedRadiusPacketBuffer(buffer);
		}

		protected abstract void ProcessGuardedRadiusPacketBuffer(RadiusPacketBuffer buffer);

		public void AsyncBeginSerializeAndSend(RadiusPacketBuffer buffer, byte[] sharedSecret)
		{
			log.DebugFormat("Re-adding {0} saved Proxy-State attributes.", proxyStateAttributes.Count);
			// The attributes go after those already on the reply, and before Serialize so they are
			// part of the bytes that are sent.
			buffer.Attributes.AddRange(this.proxyStateAttributes);

			buffer.Serialize(sharedSecret);
			this.AsyncBeginSend(buffer);
		}
	}
}

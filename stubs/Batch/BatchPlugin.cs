// Stand-in for Batch's Unity plugin: prints the push setup and start; an offer arrives only when the host delivers one.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Batch
{
	/// <summary>
	/// StartPlugin makes this plugin the one DeliverOffer uses (the latest call wins); DeliverOffer
	/// turns each resource pair into a Resource, wraps them with the parameters in an Offer and
	/// raises Unlock's RedeemAutomaticOffer on it, while the push calls only print.
	/// </summary>
	public class BatchPlugin : MonoBehaviour
	{
		static BatchPlugin s_Started;

		public UnlockModule Unlock { get; } = new UnlockModule();

		public PushModule Push { get; } = new PushModule();

		public void StartPlugin(Config config)
		{
			s_Started = this;
			Console.WriteLine("[Batch] started (Android key " + config.AndroidAPIKey + ", iOS key " + config.IOSAPIKey + ")");
		}

		/// <summary>
		/// The service delivers a promo offer: the started plugin redeems these resources (reference,
		/// quantity) and parameters through Unlock.RedeemAutomaticOffer. False when no plugin has started.
		/// </summary>
		public static bool DeliverOffer(IDictionary<string, int> resources, IDictionary<string, string> additionalParameters)
		{
			if (s_Started == null)
				return false;
			var list = new List<Resource>();
			foreach (var pair in resources)
				list.Add(new Resource(pair.Key, pair.Value));
			s_Started.Unlock.redeem(new Offer(list, additionalParameters));
			return true;
		}
	}

	public class Config
	{
		public string IOSAPIKey { get; set; }
		public string AndroidAPIKey { get; set; }
	}

	public class UnlockModule
	{
		public delegate void RedeemAutomaticOfferHandler(Offer offer);

		public event RedeemAutomaticOfferHandler RedeemAutomaticOffer;

		internal UnlockModule()
		{
		}

		internal void redeem(Offer offer)
		{
			Console.WriteLine("[Batch] offer redeemed");
			if (RedeemAutomaticOffer != null)
				RedeemAutomaticOffer(offer);
		}
	}

	public class PushModule
	{
		string m_GCMSenderID;

		internal PushModule()
		{
		}

		public string GCMSenderID
		{
			set { m_GCMSenderID = value; }
		}

		public void Setup()
		{
			Console.WriteLine("[Batch] push set up (GCM sender " + m_GCMSenderID + ")");
		}

		public void RegisterForRemoteNotifications()
		{
			Console.WriteLine("[Batch] registered for remote notifications");
		}
	}

	public class Offer
	{
		public List<Resource> Resources { get; private set; }
		public IDictionary<string, string> AdditionalParameters { get; private set; }

		internal Offer(List<Resource> resources, IDictionary<string, string> additionalParameters)
		{
			Resources = resources;
			AdditionalParameters = additionalParameters;
		}
	}

	public class Resource
	{
		public string Reference { get; private set; }
		public int Quantity { get; private set; }

		internal Resource(string reference, int quantity)
		{
			Reference = reference;
			Quantity = quantity;
		}
	}
}

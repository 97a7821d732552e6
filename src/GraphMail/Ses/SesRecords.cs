using System;

namespace GraphMail
{
	/// <summary>
	/// The sending limits GetSendQuota reads, kept as the service wrote them.
	/// </summary>
	internal sealed class SendQuota
	{
		private string max24HourSend = "";
		private string maxSendRate = "";
		private string sentLast24Hours = "";

		public SendQuota(string max24HourSend, string maxSendRate, string sentLast24Hours)
		{
			this.max24HourSend = max24HourSend;
			this.maxSendRate = maxSendRate;
			this.sentLast24Hours = sentLast24Hours;
		}

		public string GetMax24HourSend()
		{
			return max24HourSend;
		}
		public string GetMaxSendRate()
		{
			return maxSendRate;
		}
		public string GetSentLast24Hours()
		{
			return sentLast24Hours;
		}
	}

	/// <summary>
	/// One data point of GetSendStatistics: a 15 minute interval and its counters.
	/// </summary>
	internal sealed class SendDataPoint : ICloneable
	{
		private string timestamp = "";
		private string deliveryAttempts = "";
		private string bounces = "";
		private string complaints = "";
		private string rejects = "";

		public SendDataPoint(string timestamp, string deliveryAttempts, string bounces, string complaints, string rejects)
		{
			this.timestamp = timestamp;
			this.deliveryAttempts = deliveryAttempts;
			this.bounces = bounces;
			this.complaints = complaints;
			this.rejects = rejects;
		}

		public string GetTimestamp()
		{
			return timestamp;
		}
		public string GetDeliveryAttempts()
		{
			return deliveryAttempts;
		}
		public string GetBounces()
		{
			return bounces;
		}
		public string GetComplaints()
		{
			return complaints;
		}
		public string GetRejects()
		{
			return rejects;
		}

		public object Clone()
		{
			return new SendDataPoint(timestamp, deliveryAttempts, bounces, complaints, rejects);
		}
	}

	/// <summary>
	/// An identity (email address or domain). ListIdentities fills only the name; the attribute
	/// fields are filled by GetIdentityAttributes for the attribute type asked for, the others stay
	/// "".
	/// </summary>
	internal sealed class IdentityRecord : ICloneable
	{
		private string identity = "";
		private string verificationStatus = "";
		private string verificationToken = "";
		private string dkimEnabled = "";
		private string dkimVerificationStatus = "";
		private string dkimTokens = "";
		private string forwardingEnabled = "";
		private string bounceTopic = "";
		private string complaintTopic = "";
		private string deliveryTopic = "";

		public IdentityRecord(string identity)
		{
			this.identity = identity;
		}

		public string GetIdentity()
		{
			return identity;
		}
		public string GetVerificationStatus()
		{
			return verificationStatus;
		}
		public string GetVerificationToken()
		{
			return verificationToken;
		}
		public string GetDkimEnabled()
		{
			return dkimEnabled;
		}
		public string GetDkimVerificationStatus()
		{
			return dkimVerificationStatus;
		}
		/// <summary>
		/// The DKIM tokens, comma separated.
		/// </summary>
		public string GetDkimTokens()
		{
			return dkimTokens;
		}
		public string GetForwardingEnabled()
		{
			return forwardingEnabled;
		}
		public string GetBounceTopic()
		{
			return bounceTopic;
		}
		public string GetComplaintTopic()
		{
			return complaintTopic;
		}
		public string GetDeliveryTopic()
		{
			return deliveryTopic;
		}

		public void SetVerificationStatus(string value)
		{
			verificationStatus = value;
		}
		public void SetVerificationToken(string value)
		{
			verificationToken = value;
		}
		public void SetDkimEnabled(string value)
		{
			dkimEnabled = value;
		}
		public void SetDkimVerificationStatus(string value)
		{
			dkimVerificationStatus = value;
		}
		public void SetDkimTokens(string value)
		{
			dkimTokens = value;
		}
		public void SetForwardingEnabled(string value)
		{
			forwardingEnabled = value;
		}
		public void SetBounceTopic(string value)
		{
			bounceTopic = value;
		}
		public void SetComplaintTopic(string value)
		{
			complaintTopic = value;
		}
		public void SetDeliveryTopic(string value)
		{
			deliveryTopic = value;
		}

		public object Clone()
		{
			return MemberwiseClone();
		}
	}

	/// <summary>
	/// The owner type AmazonClient may be given; nothing is called through it.
	/// </summary>
	internal interface OwnerClient
	{
	}
}

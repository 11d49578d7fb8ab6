/*
 * Builds a challenge event request keyed ProcessGift. It holds two numeric gains, goods and other
 * actions as nested GSData objects, and a gift code split into a string prefix and a numeric
 * parameter. Every setter adds one field to the request data set up by the base constructor and
 * returns this, and BuildResponse wraps the reply as a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_ProcessGift : GSTypedRequest<LogChallengeEventRequest_ProcessGift, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_ProcessGift() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "ProcessGift");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response);
		}


		public LogChallengeEventRequest_ProcessGift SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_ProcessGift Set_HGain( long value )
		{
			request.AddNumber("HGain", value);
			return this;
		}
		
		public LogChallengeEventRequest_ProcessGift Set_SGain( long value )
		{
			request.AddNumber("SGain", value);
			return this;
		}
		
		public LogChallengeEventRequest_ProcessGift Set_Goods( GSData value )
		{
			request.AddObject("Goods", value);
			return this;
		}
		
		public LogChallengeEventRequest_ProcessGift Set_OtherActions( GSData value )
		{
			request.AddObject("OtherActions", value);
			return this;
		}
		
		/// <summary>
		/// The gift code arrives as two fields, this string prefix and the long parameter set
		/// below, and nothing here joins them.
		/// </summary>
		public LogChallengeEventRequest_ProcessGift Set_GiftCodePrefix( string value )
		{
			request.AddString("GiftCodePrefix", value);
			return this;
		}
		
		public LogChallengeEventRequest_ProcessGift Set_GiftCodeParameter( long value )
		{
			request.AddNumber("GiftCodeParameter", value);
			return this;
		}
	}
}

/*
 * Prepares a LogChallengeEventRequest tagged "SpecialOfferStarted". Chained setters add a
 * challenge instance id, a string Name and a numeric EndTS, and replies are wrapped as
 * LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_SpecialOfferStarted : GSTypedRequest<LogChallengeEventRequest_SpecialOfferStarted, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SpecialOfferStarted() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "SpecialOfferStarted");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response);
		}
		
		
		public LogChallengeEventRequest_SpecialOfferStarted SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		
		public LogChallengeEventRequest_SpecialOfferStarted Set_Name( string value )
		{
			request.AddString("Name", value);
			return this;
		}

		
		/// <summary>
		/// EndTS goes in through AddNumber, so it is sent as a number rather than text. The code
		/// sets no unit or range for it.
		/// </summary>
		public LogChallengeEventRequest_SpecialOfferStarted Set_EndTS( long value )
		{
			request.AddNumber("EndTS", value);
			return this;
		}

	}
}

/*
 * Prepares a LogChallengeEventRequest tagged with eventKey "SpecialOfferEnd". The constructor sets
 * the key, chained setters add the challenge instance id plus string Name and Result attributes,
 * and BuildResponse wraps the raw reply as a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_SpecialOfferEnd : GSTypedRequest<LogChallengeEventRequest_SpecialOfferEnd, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SpecialOfferEnd() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "SpecialOfferEnd");
		}
		
		/// <summary>
		/// Overrides the base hook so the reply object is exposed as a LogChallengeEventResponse
		/// rather than a plain GSObject.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response);
		}
		
		
		public LogChallengeEventRequest_SpecialOfferEnd SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		
		public LogChallengeEventRequest_SpecialOfferEnd Set_Name( string value )
		{
			request.AddString("Name", value);
			return this;
		}

		
		public LogChallengeEventRequest_SpecialOfferEnd Set_Result( string value )
		{
			request.AddString("Result", value);
			return this;
		}

	}
}

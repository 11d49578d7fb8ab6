/*
 * Prepares a LogChallengeEventRequest tagged "StoreOpened" with a challenge instance id and a
 * string Reason, both set through chained setters. The reply is wrapped as a
 * LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_StoreOpened : GSTypedRequest<LogChallengeEventRequest_StoreOpened, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_StoreOpened() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "StoreOpened");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response);
		}
		
		
		/// <summary>
		/// Returns this, typed as the subclass through the generic self parameter, so calls like
		/// SetChallengeInstanceId(id).Set_Reason(r) chain without casts.
		/// </summary>
		public LogChallengeEventRequest_StoreOpened SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		
		public LogChallengeEventRequest_StoreOpened Set_Reason( string value )
		{
			request.AddString("Reason", value);
			return this;
		}

	}
}

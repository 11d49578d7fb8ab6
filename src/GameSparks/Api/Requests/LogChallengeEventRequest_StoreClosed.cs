/*
 * Prepares a LogChallengeEventRequest tagged "StoreClosed". Chained setters attach the challenge
 * instance id, two GSData objects for transaction attempts and completions, a numeric Duration and
 * a string OpenReason, and the reply is wrapped as a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_StoreClosed : GSTypedRequest<LogChallengeEventRequest_StoreClosed, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_StoreClosed() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "StoreClosed");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response);
		}
		
		
		public LogChallengeEventRequest_StoreClosed SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		
		/// <summary>
		/// Uses AddObject, so the whole GSData is nested under "TransactionAttempts" as one
		/// structured attribute rather than flattened into the request.
		/// </summary>
		public LogChallengeEventRequest_StoreClosed Set_TransactionAttempts( GSData value )
		{
			request.AddObject("TransactionAttempts", value);
			return this;
		}

		
		public LogChallengeEventRequest_StoreClosed Set_TransactionsCompleted( GSData value )
		{
			request.AddObject("TransactionsCompleted", value);
			return this;
		}

		
		/// <summary>
		/// Duration is added as a number; no unit or range is checked here.
		/// </summary>
		public LogChallengeEventRequest_StoreClosed Set_Duration( long value )
		{
			request.AddNumber("Duration", value);
			return this;
		}

		
		public LogChallengeEventRequest_StoreClosed Set_OpenReason( string value )
		{
			request.AddString("OpenReason", value);
			return this;
		}

	}
}

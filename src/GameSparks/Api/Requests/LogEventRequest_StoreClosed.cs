/*
 * Prepares a LogEventRequest tagged "StoreClosed". Chained setters add GSData objects for
 * transaction attempts and completions, a numeric Duration and a string OpenReason, and the reply
 * is wrapped as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_StoreClosed : GSTypedRequest<LogEventRequest_StoreClosed, LogEventResponse>
	{
		public LogEventRequest_StoreClosed() : base("LogEventRequest")
		{
			request.AddString("eventKey", "StoreClosed");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response);
		}
		
		
		
		/// <summary>
		/// The GSData is nested whole via AddObject, keeping its inner structure as a single
		/// attribute.
		/// </summary>
		public LogEventRequest_StoreClosed Set_TransactionAttempts( GSData value )
		{
			request.AddObject("TransactionAttempts", value);
			return this;
		}

		
		public LogEventRequest_StoreClosed Set_TransactionsCompleted( GSData value )
		{
			request.AddObject("TransactionsCompleted", value);
			return this;
		}

		
		public LogEventRequest_StoreClosed Set_Duration( long value )
		{
			request.AddNumber("Duration", value);
			return this;
		}

		
		public LogEventRequest_StoreClosed Set_OpenReason( string value )
		{
			request.AddString("OpenReason", value);
			return this;
		}

	}
}

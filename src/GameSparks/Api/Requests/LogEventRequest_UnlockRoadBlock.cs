/*
 * Prepares a LogEventRequest tagged "UnlockRoadBlock" with three string attributes, DataVersion,
 * RoadBlockID and UnlockReason, each set by a chained setter. The reply is wrapped as a
 * LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_UnlockRoadBlock : GSTypedRequest<LogEventRequest_UnlockRoadBlock, LogEventResponse>
	{
		public LogEventRequest_UnlockRoadBlock() : base("LogEventRequest")
		{
			request.AddString("eventKey", "UnlockRoadBlock");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response);
		}
		
		
		
		public LogEventRequest_UnlockRoadBlock Set_DataVersion( string value )
		{
			request.AddString("DataVersion", value);
			return this;
		}

		
		/// <summary>
		/// RoadBlockID is text, so numeric identifiers must be converted by the caller first.
		/// </summary>
		public LogEventRequest_UnlockRoadBlock Set_RoadBlockID( string value )
		{
			request.AddString("RoadBlockID", value);
			return this;
		}

		
		public LogEventRequest_UnlockRoadBlock Set_UnlockReason( string value )
		{
			request.AddString("UnlockReason", value);
			return this;
		}

	}
}

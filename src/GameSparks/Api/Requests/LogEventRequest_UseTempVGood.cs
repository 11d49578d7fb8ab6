/*
 * Prepares a LogEventRequest tagged "UseTempVGood" with string DataVersion and TName attributes
 * set through chained setters, wrapping the reply as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_UseTempVGood : GSTypedRequest<LogEventRequest_UseTempVGood, LogEventResponse>
	{
		public LogEventRequest_UseTempVGood() : base("LogEventRequest")
		{
			request.AddString("eventKey", "UseTempVGood");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response);
		}
		
		
		
		public LogEventRequest_UseTempVGood Set_DataVersion( string value )
		{
			request.AddString("DataVersion", value);
			return this;
		}

		
		/// <summary>
		/// Returns this so it chains after Set_DataVersion.
		/// </summary>
		public LogEventRequest_UseTempVGood Set_TName( string value )
		{
			request.AddString("TName", value);
			return this;
		}

	}
}

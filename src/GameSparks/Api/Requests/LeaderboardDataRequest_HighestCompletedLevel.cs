/*
 * Builds a leaderboard data request that is fixed to the HighestCompletedLevel leaderboard, and
 * turns the backend's reply into a typed response. The constructor sets the request type and the
 * short code. Each setter then writes one named field into the inherited request object and
 * returns the same instance, so calls can be chained in any order before sending. When a reply
 * arrives, BuildResponse wraps the raw object in the matching response type.
 */
using System.Collections.Generic;
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LeaderboardDataRequest_HighestCompletedLevel : GSTypedRequest<LeaderboardDataRequest_HighestCompletedLevel, LeaderboardDataResponse_HighestCompletedLevel>
	{
		/// <summary>
		/// The short code is added here, so every instance targets this one leaderboard without the
		/// caller setting it.
		/// </summary>
		public LeaderboardDataRequest_HighestCompletedLevel() : base("LeaderboardDataRequest")
		{
			request.AddString("leaderboardShortCode", "HighestCompletedLevel");
		}
		
		/// <summary>
		/// Called with the backend's raw reply, and the wrapper gives callers typed access to the
		/// same data.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LeaderboardDataResponse_HighestCompletedLevel(response);
		}
		
		/// <summary>
		/// Search challengeInstanceId
		/// </summary>
		public LeaderboardDataRequest_HighestCompletedLevel SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		/// <summary>
		/// The number of entries that you would like to retrieve, pass 0 for all
		/// </summary>
		public LeaderboardDataRequest_HighestCompletedLevel SetEntryCount(long entryCount)
		{
			// Pairs with SetOffset for paging: with pages of 20, the third page uses offset 40 and
			// entryCount 20.
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		
		/// <summary>
		/// Pass in an array of playerIds which will be used to filter the social leaderboard
		/// </summary>
		public LeaderboardDataRequest_HighestCompletedLevel SetFriendIds(List<string> friendIds)
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		
		/// <summary>
		/// Whether or not to include the first entry in the result
		/// </summary>
		public LeaderboardDataRequest_HighestCompletedLevel SetIncludeFirst(long includeFirst)
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		
		/// <summary>
		/// Should we include the last entry in the result (in cases where the number of results is restricted)
		/// </summary>
		public LeaderboardDataRequest_HighestCompletedLevel SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		
		/// <summary>
		/// An offset into the total number of results that this request will retrieve. For instance to retrieve entries 50 - 100 pass 50 for this field and 50 for the entryCount field
		/// </summary>
		public LeaderboardDataRequest_HighestCompletedLevel SetOffset(long offset)
		{
			request.AddNumber("offset", offset);
			return this;
		}
		
		/// <summary>
		/// Should the data be limited to social players only
		/// </summary>
		public LeaderboardDataRequest_HighestCompletedLevel SetSocial(bool social)
		{
			// Stored as a boolean, unlike the include flags, which are sent as numbers.
			request.AddBoolean("social", social);
			return this;
		}
		
		/// <summary>
		/// Pass in the ids of the teams you would like to retrieve data for. (Note teamId not groupId)
		/// </summary>
		public LeaderboardDataRequest_HighestCompletedLevel SetTeamIds(List<string> teamIds)
		{
			// Team ids go in their own field, separate from friendIds, so both filters can be set
			// on one request.
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		
		/// <summary>
		/// Pass in an array of teamTypes which will be used to filter the leaderboard data
		/// </summary>
		public LeaderboardDataRequest_HighestCompletedLevel SetTeamTypes(List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}	
	}
}

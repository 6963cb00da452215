/*
 * Wraps each server route in a static method that builds a JSON body with Body or ChallengeBody
 * and hands the method, path and two event getters to Send. Send adds the Accept, token and
 * content headers, sends through the HTTP library and, when the answer comes back, picks the
 * success or failure event by status, passing the body text or a message built by ErrorText. A 401
 * on a signed-in call skips both events and goes to ForceLogin instead. Callers subscribe before
 * calling and parse the text themselves; one event pair can serve several routes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using HTTP;
using MiniJSON;
using UnityEngine;

/// <summary>
/// Client of the game's REST server (its routes: stubs/GameServer/Program.cs). Every call sends one
/// request with the signed-in auth_token; the answer's body reaches the success event, an error the
/// failure event as text, always on a later frame of the main loop.
/// </summary>
public class Server
{
	/// <summary>
	/// Read once, when the class is first used; if the variable is unset, the local default is
	/// used. Send trims trailing slashes, so a base ending in "/" gives the same URLs as one
	/// without.
	/// </summary>
	public static string BaseURL = Environment.GetEnvironmentVariable("QUIZ_SERVER_URL") ?? "http://127.0.0.1:5080";

	/// <summary>
	/// Each pair gets one string: the raw response body on success, or an error message on failure.
	/// </summary>
	public static event Action<string> registerSuccessEvent, registerFailedEvent;
	public static event Action<string> loginSuccessEvent, loginFailedEvent;
	public static event Action<string> resetPasswordSuccess, resetPasswordFailed;
	public static event Action<string> linkWithFacebookSuccessEvent, linkWithFacebookFailedEvent;
	public static event Action<string> putProfileSuccessEvent, putProfileFailedEvent;
	public static event Action<string> putPowerupsSuccess, putPowerupsFailed;
	public static event Action<string> getChampionshipsSuccess, getChampionshipsFailed;
	public static event Action<string> getTournamentsSuccessEvent, getTournamentsFailedEvent;
	public static event Action<string> getAcademicChallengesSuccessEvent, getAcademicChallengesFailedEvent;
	public static event Action<string> deleteTournamentSuccess, deleteTournamentFailed;
	public static event Action<string> getChallengesSuccessEvent, getChallengesFailedEvent;
	public static event Action<string> pokeSuccess, pokeFailed;
	public static event Action<string> postChallengeSuccessEvent, postChallengeFailedEvent;
	public static event Action<string> putAcademicChallengeSuccessEvent, putAcademicChallengeFailedEvent;
	public static event Action<string> getQuestionsSuccessEvent, getQuestionsFailedEvent;
	public static event Action<string> getLevelTestQuestionsSuccessEvent, getLevelTestQuestionsFailedEvent;
	public static event Action<string> searchUserSuccessEvent, searchUserFailedEvent;
	public static event Action<string> getFriendsSuccessEvent, getFriendsFailedEvent;
	public static event Action<string> postFriendSuccess, postFriendFailed;
	public static event Action<string> deleteFriendSuccess, deleteFriendFailed;
	public static event Action<string> postFacebookUserSuccess, postFacebookUserFailed;
	public static event Action<string> getChatMessagesSuccess, getChatMessagesFailed;
	public static event Action<string> postChatMessageSuccess, postChatMessageFailed;
	public static event Action<string> getRankingSuccess, getRankingFailed;
	public static event Action<string> getTrophiesSuccess, getTrophiesFailed;
	public static event Action<string> getReportsSuccess, getReportsFailed;
	public static event Action<string> getShopItemsSuccess, getShopItemsFailed;
	public static event Action<string> purchaseSuccess, purchaseFailed;

	#region Users

	/// <summary>
	/// Register, Login and ResetPassword pass signedIn false because they run before a token
	/// exists, so no Authorization header is sent and a 401 reaches the failure event rather than
	/// ForceLogin.
	/// </summary>
	public static void Register(){
		Send("POST", "/users", Body("name", User.getName(), "email", User.getEmail(), "password", User.getPassword()),
			() => registerSuccessEvent, () => registerFailedEvent, false);
	}

	/// <summary>Own account from the stored email and password, or Facebook when a token is stored.</summary>
	public static void Login(){
		// With a stored token only the token is sent; email and password are left out.
		object body = User.hasFBAccessToken() ? Body("facebook_token", User.getFbAccessToken())
			: Body("email", User.getEmail(), "password", User.getPassword());
		Send("POST", "/users/login", body, () => loginSuccessEvent, () => loginFailedEvent, false);
	}

	public static void ResetPassword(string email){
		Send("POST", "/users/password", Body("email", email), () => resetPasswordSuccess, () => resetPasswordFailed, false);
	}

	public static void linkWithFacebook(){
		Send("PUT", "/users/me/facebook", Body("facebook_token", User.getFbAccessToken()),
			() => linkWithFacebookSuccessEvent, () => linkWithFacebookFailedEvent);
	}

	public static void PutProfile(){
		// Level, colour set and mark come from the stored user; the keys are the server's field
		// names.
		Send("PUT", "/users/me", Body("level", User.getLevel(), "color", User.getAvatarColorSet(), "mark", User.getAvatarMark()),
			() => putProfileSuccessEvent, () => putProfileFailedEvent);
	}

	public static void PutPowerups(int delta){
		Send("PUT", "/users/me/powerups", Body("delta", delta), () => putPowerupsSuccess, () => putPowerupsFailed);
	}

	public static void PostFacebookUserIfNotExists(string uid, string name, int mark, int color){
		Send("POST", "/users/facebook", Body("uid", uid, "name", name, "mark", mark, "color", color),
			() => postFacebookUserSuccess, () => postFacebookUserFailed);
	}

	/// <summary>
	/// Esc percent-encodes the name so spaces or "&amp;" can't split the query: "a b&amp;c" becomes
	/// "a%20b%26c".
	/// </summary>
	public static void SearchUserByName(string name){
		Send("GET", "/users/search?name=" + Esc(name), null, () => searchUserSuccessEvent, () => searchUserFailedEvent);
	}

	/// <summary>
	/// Shares the searchUser events with the name and best-user searches, so a handler can't tell
	/// which of the three answered.
	/// </summary>
	public static void SearchUserByID(string id){
		Send("GET", "/users/" + Esc(id), null, () => searchUserSuccessEvent, () => searchUserFailedEvent);
	}

	public static void SearchBestUser(){
		Send("GET", "/users/best", null, () => searchUserSuccessEvent, () => searchUserFailedEvent);
	}

	public static void GetTrophies(){
		Send("GET", "/users/me/trophies", null, () => getTrophiesSuccess, () => getTrophiesFailed);
	}

	public static void GetReports(){
		Send("GET", "/users/me/reports", null, () => getReportsSuccess, () => getReportsFailed);
	}

	#endregion

	#region Friends, chat, ranking

	public static void GetFriends(bool facebook){
		// The flag is sent as the literal text "true" or "false".
		Send("GET", "/friends?facebook=" + (facebook ? "true" : "false"), null, () => getFriendsSuccessEvent, () => getFriendsFailedEvent);
	}

	public static void GetClassMates(){
		// Classmates reuse the friends events, so the same handler parses both lists.
		Send("GET", "/classmates", null, () => getFriendsSuccessEvent, () => getFriendsFailedEvent);
	}

	public static void PostFriend(int id){
		Send("POST", "/friends", Body("id", id), () => postFriendSuccess, () => postFriendFailed);
	}

	public static void DeleteFriend(int id){
		Send("DELETE", "/friends/" + id, null, () => deleteFriendSuccess, () => deleteFriendFailed);
	}

	public static void GetChatMessages(string userId){
		Send("GET", "/chats/" + Esc(userId), null, () => getChatMessagesSuccess, () => getChatMessagesFailed);
	}

	public static void PostChatMessage(string userId, string text){
		Send("POST", "/chats/" + Esc(userId), Body("text", text), () => postChatMessageSuccess, () => postChatMessageFailed);
	}

	/// <summary>
	/// Both kind and period are escaped, because either one could break the path or the query.
	/// </summary>
	public static void getRanking(string kind, string period){
		Send("GET", "/rankings/" + Esc(kind) + "?period=" + Esc(period), null, () => getRankingSuccess, () => getRankingFailed);
	}

	#endregion

	#region Matches

	public static void GetChampionships(){
		Send("GET", "/championships", null, () => getChampionshipsSuccess, () => getChampionshipsFailed);
	}

	public static void GetTournaments(){
		Send("GET", "/tournaments", null, () => getTournamentsSuccessEvent, () => getTournamentsFailedEvent);
	}

	public static void GetAcademicChallenges(){
		Send("GET", "/academic_challenges", null, () => getAcademicChallengesSuccessEvent, () => getAcademicChallengesFailedEvent);
	}

	public static void DeleteTournament(int rivalId){
		Send("DELETE", "/tournaments/" + rivalId, null, () => deleteTournamentSuccess, () => deleteTournamentFailed);
	}

	public static void GetChallenges(int[] ids){
		// Ids are joined with commas: {3, 7} gives "ids=3,7", and an empty array gives "ids=" with
		// nothing after it.
		Send("GET", "/challenges?ids=" + string.Join(",", ids), null, () => getChallengesSuccessEvent, () => getChallengesFailedEvent);
	}

	public static void PokeChallenge(int id){
		// Body() with no pairs is an empty dictionary, so this request carries "{}" with a JSON
		// content type rather than no body.
		Send("POST", "/challenges/" + id + "/poke", Body(), () => pokeSuccess, () => pokeFailed);
	}

	public static void PostChallenge(ChallengeData challenge){
		Send("POST", "/challenges", ChallengeBody(challenge, challenge.Player1Answers),
			() => postChallengeSuccessEvent, () => postChallengeFailedEvent);
	}

	/// <summary>Saves the second player's answers; answers through the post events, as MenuChallengeResult waits on them.</summary>
	public static void PutChallenge(ChallengeData challenge){
		// Goes to the challenge's own id with Player2Answers, unlike PostChallenge, which sends
		// Player1Answers to the collection.
		Send("PUT", "/challenges/" + challenge.ID, ChallengeBody(challenge, challenge.Player2Answers),
			() => postChallengeSuccessEvent, () => postChallengeFailedEvent);
	}

	public static void PutAcademicChallenge(ChallengeData challenge){
		// Academic challenges send Player1Answers, as PostChallenge does.
		Send("PUT", "/academic_challenges/" + challenge.ID, ChallengeBody(challenge, challenge.Player1Answers),
			() => putAcademicChallengeSuccessEvent, () => putAcademicChallengeFailedEvent);
	}

	public static void GetQuestions(int level, int theme, int skill){
		// The numbers go into the query as they are, so an unchosen theme is sent as theme=-1.
		Send("GET", "/questions?level=" + level + "&theme=" + theme + "&skill=" + skill, null,
			() => getQuestionsSuccessEvent, () => getQuestionsFailedEvent);
	}

	public static void GetLevelTestQuestions(){
		Send("GET", "/questions/level_test", null, () => getLevelTestQuestionsSuccessEvent, () => getLevelTestQuestionsFailedEvent);
	}

	#endregion

	#region Shop

	public static void GetShopItems(){
		Send("GET", "/shop/items", null, () => getShopItemsSuccess, () => getShopItemsFailed);
	}

	public static void PurchaseItem(string itemId, IDictionary purchaseInfo){
		// purchaseInfo is serialized as a nested JSON object under purchase_info.
		Send("POST", "/shop/purchases", Body("item_id", itemId, "purchase_info", purchaseInfo), () => purchaseSuccess, () => purchaseFailed);
	}

	#endregion

	#region Helpers

	/// <summary>
	/// Pairs are read as key, value, key, value. An odd trailing key is dropped: Body("a", 1, "b")
	/// gives {"a":1}. A repeated key keeps its last value, and a key that isn't a string throws
	/// InvalidCastException at the cast.
	/// </summary>
	private static Dictionary<string, object> Body(params object[] pairs){
		Dictionary<string, object> body = new Dictionary<string, object>();
		for(int i = 0; i + 1 < pairs.Length; i += 2){
			body[(string)pairs[i]] = pairs[i + 1];
		}
		return body;
	}

	private static Dictionary<string, object> ChallengeBody(ChallengeData challenge, List<ChallengeAnswer> answers){
		int joinedId = 0;
		// joinedId stays 0 when there is no second player or when their UserID isn't an integer,
		// since TryParse writes 0 on failure.
		if(challenge.Player2 != null){
			int.TryParse(challenge.Player2.UserID, out joinedId);
		}
		List<object> questions = new List<object>();
		// Questions are sent as ids only, in the list's order.
		foreach(ChallengeQuestion question in challenge.Questions){
			questions.Add(question.Id);
		}
		List<object> results = new List<object>();
		if(answers != null){
			foreach(ChallengeAnswer answer in answers){
				// Null answers are skipped, so results can be shorter than questions; each entry
				// carries its own question_id so it can still be matched.
				if(answer == null) continue;
				results.Add(Body("question_id", answer.QuestionID, "elapsed_time", answer.ElapsedTime,
					"joker_split", answer.SplitJokerUsed, "joker_time", answer.TimeJokerUsed,
					"score", answer.Score, "given_answer", answer.givenAnswer ?? string.Empty));
			}
		}
		// A null taunt is sent as an empty string so the message field is never null in the JSON.
		return Body("id", challenge.ID, "exercise_type", challenge.TypeID, "skill", challenge.SkillID, "theme", challenge.ThemeID,
			"joined_id", joinedId, "message", challenge.TauntQuote ?? string.Empty, "questions", questions, "results", results);
	}

	private static string Esc(string value){
		// Null becomes an empty path segment or query value instead of throwing.
		return Uri.EscapeDataString(value ?? string.Empty);
	}

	/// <summary>
	/// Sends one request; the events are read when the answer arrives, so handlers added or removed
	/// meanwhile count. signedIn calls send the auth token, and a 401 on them forces a new login.
	/// </summary>
	private static void Send(string method, string path, object body, Func<Action<string>> success, Func<Action<string>> failure, bool signedIn = true){
		Request request = new Request(method, BaseURL.TrimEnd('/') + path);
		request.SetHeader("Accept", "application/json");
		if(signedIn){
			// The header reads "Token " followed by the stored token.
			request.SetHeader("Authorization", "Token " + User.getAuthenticationToken());
		}
		if(body != null){
			// Only calls with a body get a Content-Type; the GET and DELETE routes pass null and
			// send neither.
			request.Text = Json.Serialize(body);
			request.SetHeader("Content-Type", "application/json");
		}
		request.Send(delegate(Request answer){
			Action<string> handler;
			string text;
			// No response at all goes to failure, with the exception's message or a text naming
			// the server.
			if(answer.exception != null || answer.response == null){
				handler = failure();
				text = answer.exception != null ? answer.exception.Message : "No answer from " + BaseURL;
			}else if(answer.response.status >= 200 && answer.response.status < 300){
				handler = success();
				text = answer.response.Text;
			}else if(answer.response.status == 401 && signedIn){
				ForceLogin();
				return;
			}else{
				handler = failure();
				text = ErrorText(answer.response);
			}
			// An event with no subscribers is null, hence the check.
			if(handler != null){
				handler(text);
			}
		});
	}

	private static string ErrorText(Response response){
		IDictionary data = null;
		try{
			// A body that isn't JSON, or isn't a JSON object, leaves data null; the parse
			// exception is swallowed on purpose.
			data = Json.Deserialize(response.Text) as IDictionary;
		}catch(Exception){
		}
		// A missing "errors" key gives null through the non-generic dictionary indexer.
		object errors = data != null ? data["errors"] : null;
		// A list is joined one message per line, so ["Name taken", "Password short"] gives two
		// lines. An empty list, or errors of any other type, falls through to a text such as "HTTP
		// 422".
		if(errors is IList){
			List<string> messages = new List<string>();
			foreach(object message in (IList)errors){
				messages.Add("" + message);
			}
			if(messages.Count > 0) return string.Join("\n", messages.ToArray());
		}else if(errors is string){
			return (string)errors;
		}
		return "HTTP " + response.status;
	}

	/// <summary>The session was refused: flag the sign-in kind for MenuLogin, forget the user, go back to login.</summary>
	private static void ForceLogin(){
		// The flag is picked from the stored token before User.clear runs.
		PlayerPrefs.SetInt(User.hasFBAccessToken() ? "FacebookForceLogin" : "ForceLogin", 1);
		User.clear();
		Application.LoadLevel("MenuLogin");
	}

	#endregion
}

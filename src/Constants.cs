/*
 * Server links, the app's part of the sync signature and the Messenger event names.
 */
public class Constants
{
	public const string LINK_LOGIN = "http://localhost:8765/login";
	public const string LINK_SYNC_DATA = "http://localhost:8765/sync";
	public const string LINK_GET_DATA = "http://localhost:8765/getdata";
	public const string LINK_CHECK_BANNER = "http://localhost:8765/banner";
	public const string KEY_CONNECT_APP = "&app=puzzle";

	public const string EVENT_LOGINFB_STATUS = "event_loginfb_status";
	public const string EVENT_GET_AVATAR = "event_get_avatar";
}

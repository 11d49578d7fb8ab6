/*
 * The map's "invite friends" button. It is a plain Button: MapMenu scales, places and enables it
 * and receives its taps (buttonName "FriendInvite").
 */
public class FriendInviteButton : Button
{
}

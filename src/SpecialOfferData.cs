/*
 * The player's state of one special offer: the offer (pack) id, the number of its run (the same
 * pack may be offered again later), when the run ends (GMT seconds) and whether it still runs.
 * UserData keeps these records.
 */
public class SpecialOfferData
{
    public enum SpecialOfferStatus
    {
        Running,
        Expired
    }

    public string id;
    public int number;
    public long endTime;
    public SpecialOfferStatus status;
}

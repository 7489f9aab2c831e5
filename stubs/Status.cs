// Stand-in for Google Play services' Status type (Com.Google.Android.Gms.Common), named by Result.cs.
namespace Com.Google.Android.Gms.Common
{
    public class Status { }
}

/*
 * Defines graph event kinds; GE_DP_RECEIVED shares KR_DEVICE_INFO's value, zero.
 */
namespace KnxLinking
{
    public enum GRAPH_EVT_TYPES : int
    {
        KR_DEVICE_INFO,
        GE_DP_RECEIVED = KR_DEVICE_INFO,
    }
}

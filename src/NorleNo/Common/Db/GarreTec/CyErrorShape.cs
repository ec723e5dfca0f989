#pragma warning disable 1591

namespace NorleNo.Common.Db.GarreTec
{
}

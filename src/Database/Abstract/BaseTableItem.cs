/*
 * Base for table rows; Id is serialized and is assigned by BaseTable when a row is added.
 */
using Newtonsoft.Json;

namespace Database.Abstract
{
    [System.Serializable]
    public abstract class BaseTableItem
    {
        [JsonProperty] public ulong Id;
    }
}

/*
 * Byte-backed enums for CRUD object kinds and operations; neither uses the value 2.
 */
namespace MireRex.SSMSTools2012.UI
{
    public enum CRUDObjectType : byte
    {
        View,
        Function,
        Procedure = 3
    }

    internal enum CRUDType : byte
    {
        Create,
        Read,
        Update = 3,
        Delete = 4
    }
}

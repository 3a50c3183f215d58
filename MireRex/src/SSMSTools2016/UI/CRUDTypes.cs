/*
 * Declares two byte-sized enums, three object kinds and four CRUD operations, whose numbering
 * skips 2.
 */
namespace MireRex.SSMSTools2016.UI
{
    internal enum CRUDObjectType : byte
    {
        View = 0,
        Function = 1,
        Procedure = 3
    }

    internal enum CRUDType : byte
    {
        Create = 0,
        Read = 1,
        Update = 3,
        Delete = 4
    }
}

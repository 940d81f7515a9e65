// Stands in for the Batch SDK types that src/Batch/Interface.cs names but does not define.
namespace Batch
{
    public class Offer { }

    public class CodeErrorInfo { }

    public class Feature { }
}

namespace SMART.Common.DTO
{
    /// <summary>
    /// Base of the data transfer objects.
    /// </summary>
    public class BaseDTO
    {
    }
}

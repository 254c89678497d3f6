namespace Dalmedor.ViewModels
{
    /// <summary>
    /// Marker implemented by ViewModelBase; it has no members.
    /// </summary>
    public interface IAbracadabra
    {
    }
}

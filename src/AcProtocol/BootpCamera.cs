namespace Lorvolin.Bus.AdminConsole.AcProtocol
{
    /// <summary>
    /// BOOTP で検出したカメラ(この版では型として参照されるだけ)
    /// </summary>
    public class BootpCamera
    {
    }
}

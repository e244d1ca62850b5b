namespace Core
{
    public class TouchService
    {
    }
}

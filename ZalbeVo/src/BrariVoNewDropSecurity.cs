/*
 * Empty class with a parameterless constructor and no data.
 */
namespace ZalbeVo
{
    public class BrariVoNewDropSecurity
    {
        public BrariVoNewDropSecurity() { }
    }
}

namespace Common.Wrappers
{
    /// <summary>
    /// A whole number as a reference object, so a path of objects can tell a position (Int) from a
    /// name (string).
    /// </summary>
    public class Int
    {
        public readonly int Value;

        public Int(int value)
        {
            Value = value;
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}

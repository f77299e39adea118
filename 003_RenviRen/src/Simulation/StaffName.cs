namespace RenviRen.Simulation
{
    /// <summary>The name of a member of staff who phones the box.</summary>
    public class StaffName
    {
        private string first;
        private string last;

        public StaffName(string first, string last)
        {
            this.first = first;
            this.last = last;
        }

        public override string ToString()
        {
            return first + " " + last;
        }
    }
}

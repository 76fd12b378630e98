namespace Framework
{
    /// <summary>
    /// A triangle given by the indices of its three vertices.
    /// </summary>
    public struct Triangle
    {
        private int v1, v2, v3;

        public int V1
        {
            get { return v1; }
            set { v1 = value; }
        }

        public int V2
        {
            get { return v2; }
            set { v2 = value; }
        }

        public int V3
        {
            get { return v3; }
            set { v3 = value; }
        }

        public Triangle(int v1, int v2, int v3)
        {
            this.v1 = v1;
            this.v2 = v2;
            this.v3 = v3;
        }
    }
}

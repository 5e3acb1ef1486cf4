namespace FenvoRo.Data
{
    /// <summary>
    /// One face library of the face server's list (FDLib of jsonAllFDLibtInfo).
    /// </summary>
    public class jsonFDLib
    {
        public string FDID { get; set; }
        public string name { get; set; }
    }
}

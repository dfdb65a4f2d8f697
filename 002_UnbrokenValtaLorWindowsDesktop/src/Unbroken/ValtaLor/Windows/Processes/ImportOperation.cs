namespace Unbroken.ValtaLor.Windows.Processes
{
    /// <summary>
    /// One item of an import: the name it is imported under and the file (or store id) it comes from.
    /// </summary>
    public class ImportOperation
    {
        public ImportOperation(string name, string filePath)
        {
            Name = name;
            FilePath = filePath;
        }

        public string Name { get; set; }

        public string FilePath { get; set; }
    }
}

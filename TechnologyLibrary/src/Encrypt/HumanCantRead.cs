namespace TechnologyLibrary.Encrypt
{
    public static class HumanCantRead
    {
        /// <summary>
        /// The product's hidden key. Its value is not part of this repository, so it stays empty here.
        /// </summary>
        public static readonly string CantReadKey = string.Empty;
    }
}

namespace BusinessLogic.Constant
{
    /// <summary>
    /// Class containing constant values in order to avoid magic strings, typos and duplication
    /// </summary>
    public static class HeaderValues
    {
        public const string RestoName = "RestoName";
        public const string RestoDepartement = "Departement";
        public const string RestoVille = "Ville";

        public const string ElementName = "ElementName";
        public const string ElementCategorie = "Categorie";
        public const string ElementDescription = "Description";

        public const string ElementPrix = "Prix";
    }
}

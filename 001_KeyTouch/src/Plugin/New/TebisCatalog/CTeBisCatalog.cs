using System;
using System.Collections.Generic;
using System.Xml;

namespace Braroren.KeyTouch.Plugin.New.TebisCatalog
{
    /// <summary>
    /// The catalog is loaded once, on first use of any static member. If loading throws, a
    /// TypeInitializationException is raised and the type stays unusable for the rest of the
    /// process.
    /// </summary>
    public static class CTeBisCatalog
    {
        /// <summary>
        /// Database schema's version.
        /// </summary>
        public static String Version
        {
            get;
            set;
        }


        /// <summary>
        /// \~english The registred categories.
        /// \~french Les catégories enregistrées.
        /// </summary>
        public static List<CCategory> Categories
        {
            get;
            set;
        }

        /// <summary>
        /// \~english Initializes the <see cref="CTeBisCatalog"/> with values loaded from the default file's path.
        /// \~french Initialize le <see cref="CTeBisCatalog"/> avec les valeurs exractes du fichier par defaut.
        /// </summary>
        static CTeBisCatalog()
        {
            // The two strings are joined without a separator, so ApplicationDirectory must end
            // with one.
            _initialize(
                KeyTouchApplication.ApplicationDirectory +
                @"SetupFiles\TebisCatalog.xml"
                );
        }

        /// <summary>
        /// \~english Gets an known type by its name and given its category.
        /// \~french Extraire un type connu par son nom et sa catégorie.
        /// </summary>
        /// <param name="pCategoryName">\~english The category's name. \~french Le nom de la catégorie.</param>
        /// <param name="pTypeName">\~english The type's name. \~french Le nom du type.</param>
        /// <returns>\~english The found instance. \~french L'instance trouvée.</returns>
        /// <exception cref="ArgumentException">\~english The given category name is unknown. \~french Le nom de la catégorie fourni est inconnu.</exception>
        /// <exception cref="ArgumentException">\~english The given type's name is unknown. \~french Le nom du type fourni est inconnu</exception>
        public static CType GetType(String pCategoryName, String pTypeName)
        {
            // Names are compared exactly and case-sensitively. With duplicate names, the first
            // match is returned.
            CCategory l_CCategory = Categories.Find(
                delegate(CCategory pCategory)
                {
                    return pCategory.Name == pCategoryName;
                }
                );

            if (l_CCategory == null)
            {
                throw new ArgumentException(
                    "The given category's name does not exist in the TeBis catalog: " + pCategoryName,
                    "pCategoryName"
                    );
            }

            CType l_CType = l_CCategory.Types.Find(
                delegate(CType pType)
                {
                    return pType.Name == pTypeName;
                }
                );

            if (l_CType == null)
            {
                throw new ArgumentException(
                    String.Format(
                        "The given types name for category '{0}' does not exist in the TeBis catalog: {1}",
                        pCategoryName,
                        pTypeName
                        ),
                    "pTypeName"
                    );
            }

            return l_CType;
        }



        /// <summary>
        /// \~english Initializes the current <see cref="CTeBisCatalog"/> to use the given file name.
        /// \~french Initialize l'instance actuel du <see cref="CTeBisCatalog"/> pour utiliser le nom de fichier passé.
        /// </summary>
        /// <param name="pTebisCatalogFileFullname">\~english The Tebis catalog file's fullname. \~french Le nom complet du fichier représentand le catalogue Tebis.</param>
        private static void _initialize(String pTebisCatalogFileFullname)
        {
            Categories = new List<CCategory>();

            using (XmlTextReader l_XmlReader = new XmlTextReader(pTebisCatalogFileFullname))
            {
                // External resources such as DTDs and entities are not resolved while reading.
                l_XmlReader.XmlResolver = null;

                while (l_XmlReader.Read())
                {
                    // Version comes from the opening categories tag, and reading stops at its
                    // closing tag. A self-closing categories element has no end tag, so in that
                    // case the whole file is read.
                    if (l_XmlReader.Name == "categories")
                    {
                        if (l_XmlReader.NodeType == XmlNodeType.Element)
                        {
                            Version = l_XmlReader.GetAttribute("version");
                        }
                        else if (l_XmlReader.NodeType == XmlNodeType.EndElement)
                        {
                            break;
                        }
                    }
                    else if (l_XmlReader.NodeType == XmlNodeType.Element && l_XmlReader.Name == "category")
                    {
                        CCategory l_CCategory = new CCategory();

                        // CCategory.Initialize reads from the shared reader. The loop resumes from
                        // wherever it leaves the reader positioned.
                        Categories.Add(l_CCategory.Initialize(l_XmlReader));
                    }
                }
            }
        }
    }
}

/*
 * Defines the favorite entries and the observable list that holds them. FavoritesPage binds this
 * list and changes it directly. The list can start with a fixed set of default sites, which the
 * page uses whenever the list is null or empty.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace zMWebBrowser8
{
    [DataContract]
    public class Favorite
    {
        [DataMember]
        public string FavoriteName { get; set; }
        [DataMember]
        public string Url { get; set; }

        public Favorite(string name, string url)
        {
            FavoriteName = name;
            Url = url;
        }
        
    }

    
    /// <summary>
    /// Derives from ObservableCollection, so a bound list box updates on every Add and Remove
    /// without extra code.
    /// </summary>
    public class FavoritesList : ObservableCollection<Favorite> 
    {
        public FavoritesList() : base()
        {
            
        }
        /// <summary>
        /// Defaults are added only when populateFavorites is true and the list is empty, so
        /// FavoritesList(false) behaves like the parameterless constructor.
        /// </summary>
        public FavoritesList(bool populateFavorites) : base()
        {
            if (populateFavorites && this.Items.Count == 0)
                PopulateDefaultFavorites(this);
        }

         private void PopulateDefaultFavorites(FavoritesList favoritesList)
        {
            // Each row holds a display name followed by a URL.
            string[,] defaultFavorites = new string[9, 2]
            {
                {"Dogfood TopSites Portal", "http://cache.example/dogfood/default.aspx" },
                {"Testhost webOC test page", "http://testhost.example/test/seven/weboc/"},
                {"Smoke test page", "http://testhost.example/pieweb/dev/user1/smoketest.htm"},
                {"Edit Boxes test page", "http://testhost.example/pieweb/dev/user1/editboxes.htm"},
                {"IE Mobile Fish tank", "http://ie.microsoft.com/testdrive/Performance/FishIETank/Default.html"},
                {"Scrollable Element test page", "http://testhost.example/pieweb/dev/user1/scrolltextbox.htm"},
                {"User2 test page", "http://testhost.example/test/users/user2/"},
                {"Super Cache page", "http://cache.example/"},
                {"DComp test page", "http://testhost.example/users/user3/dcomp/"}
            };

            // Adds to this list, in table order, the 9 rows given by GetLength(0), whatever list
            // is passed as the argument.
            for (int i = 0; i < defaultFavorites.GetLength(0); i++)
            {
                string favName = defaultFavorites[i,0];
                string favUrl = defaultFavorites[i,1];
                Favorite fav = new Favorite(favName, favUrl);
                this.Add(fav);
            }
        }

        
    }


    
 }

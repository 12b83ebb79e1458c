/*
 * Lists the shared favorites from App.currentWebOCState, lets the user add, open or delete them,
 * and returns to MainPage. A "newfav" query value adds a favorite. Open passes the chosen URL to
 * MainPage as a "url" query. Whenever the list is null or empty it is refilled with the defaults,
 * so deleting every favorite brings the defaults back the next time the list is used.
 */
using System;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;

namespace zMWebBrowser8
{
    public partial class FavoritesPage : PhoneApplicationPage
    {

        public FavoritesPage()
        {
            
            InitializeComponent();
            this.Loaded += FavoritesPage_OnLoaded;
        }

        public void FavoritesPage_OnLoaded(object sender, RoutedEventArgs e)
        {


            if (App.currentWebOCState.FavoritesList == null || App.currentWebOCState.FavoritesList.Count == 0)
                App.currentWebOCState.FavoritesList = new FavoritesList(true);

            // Because the list is an ObservableCollection, binding it once keeps the box in step
            // with later adds and deletes.
            this.Dispatcher.BeginInvoke(() =>
           {
               this.favoriteslstBox1.ItemsSource = App.currentWebOCState.FavoritesList;
              
           });



        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            string newFavUrl = string.Empty;
            if (NavigationContext.QueryString.TryGetValue("newfav", out newFavUrl))
            {
                if (!String.IsNullOrEmpty(newFavUrl))
                {
                    AddToFavorites(newFavUrl);
                }
            }
        }


        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {

            base.OnNavigatedFrom(e); 
            // If nothing is selected when leaving the page, the page navigates to MainPage with
            // the last site. A null CurrentSite becomes an empty url value, because
            // Convert.ToString(null) returns an empty string.
            Favorite selectedFav = (Favorite)favoriteslstBox1.SelectedItem;
            if (selectedFav == null)
            {
                // Navigate back to browser view and reset previous site 
                NavigationService.Navigate(new Uri("/MainPage.xaml?url=" + Uri.EscapeDataString(Convert.ToString(App.currentWebOCState.CurrentSite)), UriKind.Relative));
            }
        }

        private void AddToFavorites(string favoriteUrl)
        {
            // Adding to an empty or null list first loads the defaults, so the result is 9
            // defaults plus the new entry.
            if (App.currentWebOCState.FavoritesList == null || App.currentWebOCState.FavoritesList.Count == 0)
                App.currentWebOCState.FavoritesList = new FavoritesList(true);

            foreach (var fav in App.currentWebOCState.FavoritesList)
            {
                if (fav.Url.IndexOf(favoriteUrl, StringComparison.OrdinalIgnoreCase) == 0) // Favorite already exists in list
                {
                    return;
                }
            }
            string newUrlName = GetFriendlyURLName(favoriteUrl);

            var newFav = new Favorite(newUrlName, favoriteUrl);

            App.currentWebOCState.FavoritesList.Add(newFav);

        }

        /// <summary>
        /// Returns the URL unchanged, so the display name of an added favorite is its URL.
        /// </summary>
        private string GetFriendlyURLName(string favoriteUrl)
        {
            return favoriteUrl;
        }

        private void OpenButton_Click(object sender, EventArgs e)
        {           
            Favorite selectedFav = (Favorite)favoriteslstBox1.SelectedItem;
            if (selectedFav == null)
                return;

            string url = selectedFav.Url;
            // The URL is appended to the query as it is, with no escaping. AddressBarCleared is
            // then set in the shared state for MainPage.
            NavigationService.Navigate(new Uri("/MainPage.xaml?url=" + url, UriKind.Relative));
            App.currentWebOCState.AddressBarCleared = true;
        }


        private void DeleteButton_Click(object sender, EventArgs e)
        {
            Favorite selectedFav = (Favorite)favoriteslstBox1.SelectedItem;
            if (selectedFav == null)
                return;
            // The box updates through the collection change. The list is not persisted here; App
            // copies it into AppSettings when the app closes.
            App.currentWebOCState.FavoritesList.Remove(selectedFav);
        }
    }
}

/*
 * Backs the side menu. The constructor fills Name from AppCommonData and ItemsHome with a fixed
 * list of twelve entries, wires two commands and leaves NavigationTo to be created on first read.
 * Selecting an entry passes its Titleimage string to NavigationServices.NavigationMenu, so editing
 * a title changes what NavigationMenu receives. Sign-out writes false under four login-flag keys
 * in Akavache's LocalMachine cache and then calls ExitSession. The profile command closes the
 * master pane before navigating. Exceptions in these handlers fall into empty catches, so a failed
 * step leaves the page unchanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using Akavache;
using ZenlaDor.Models;
using ZenlaDor.Services;
using ZenlaDor.Views;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace ZenlaDor.ViewModels
{
    class MenuPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Created in the constructor and shared by the three navigation handlers: profile,
        /// sign-out and menu selection.
        /// </summary>
        NavigationServices navigationServices;
        /// <summary>
        /// Only SetDataUser uses this client.
        /// </summary>
        MiratixApiClient miratixApiClient;
        string name;
        /// <summary>
        /// Backing field for NavigationTo. It stays null until that property is first read.
        /// </summary>
        RelayCommand<object> navigationInsideDetail;
        private ObservableCollection<MenuTestModel> itemsHome;

        public MenuPageViewModel(Page page) : base(page)
        {
            Title = "Memu";
            navigationServices = new NavigationServices();
            miratixApiClient = new MiratixApiClient();
            // lonData runs before the commands are assigned. It is async void but contains no
            // await, so it runs to completion synchronously and ItemsHome is already set when the
            // constructor returns.
            lonData();
            GotoWelcomePageCommad = new Command(ExecuteGotoWelcomePageCommad);
            GotoProfilePageCommad = new Command(ExecuteGotoProfilePageCommad);
           
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                this.name = value;
                // The literal must match the property name exactly, or bindings to Name will not
                // refresh.
                RaisePropertyChanged("Name");
            }
        }

        

        async void ExecuteGotoProfilePageCommad()
        {
            try
            {
                // Hides the master pane first, so the profile page is not opened with the menu
                // still over it.
                App.Master.IsPresented = false;
                await navigationServices.NavigationToProfilePage();
            }
            catch (Exception)
            {

            }
        }


        public Command GotoProfilePageCommad { get; }
        async void  ExecuteGotoWelcomePageCommad()
        {
            try
            {
                // The four flags are written and awaited one after another. If any write throws,
                // the catch skips the remaining writes and the ExitSession call.
                await BlobCache.LocalMachine.InsertObject("IsGoogleUser", false);
                await BlobCache.LocalMachine.InsertObject("IsFacebookUser", false);
                await BlobCache.LocalMachine.InsertObject("IsTwiterUser", false);
                await BlobCache.LocalMachine.InsertObject("IsAnmymousUserLogin", false);

                navigationServices.ExitSession();

            }
            catch (Exception)
            {

            }
        }
        public Command GotoWelcomePageCommad { get; }

        async void ExecuteCommand(Object obj)
        {
            try
            {
                // Casting null gives null, and par.Titleimage then throws. Any object that is not
                // a MenuTestModel throws InvalidCastException instead. Both cases end in the empty
                // catch, so the selection does nothing.
                var par = (MenuTestModel)obj;
                await navigationServices.NavigationMenu(par.Titleimage);
                   
            }
            catch (Exception)
            {

            }
        }

        public RelayCommand<Object> NavigationTo
        {
            // The command is created once on first read and reused, so every binding gets the same
            // instance.
            get { return navigationInsideDetail ?? (navigationInsideDetail = new RelayCommand<Object>(ExecuteCommand)); }
        }

        public ObservableCollection<MenuTestModel> ItemsHome
        {
            get
            {
                return itemsHome;
            }

            set
            {
                // Assigning a new collection raises ItemsHome so the view rebinds. Adding to the
                // existing collection notifies through ObservableCollection's own events instead.
                this.itemsHome = value;
                RaisePropertyChanged("ItemsHome");
            }
        }

        /// <summary>
        /// Sets Name from the shared AppCommonData value, then builds the menu list. The order of
        /// the initializer is the order of ItemsHome.
        /// </summary>
        async void lonData()
        {
            Name = AppCommonData.user_mame;
            try
            {
                // Each entry pairs an icon file in Imagep with a Titleimage, and NavigationTo
                // later hands that Titleimage to NavigationMenu.
                ItemsHome = new ObservableCollection<MenuTestModel>() {

                new MenuTestModel {
                    Description = "loren loorem loren lore loren lorem loren lore loren lorem loren lore loren lorem loren lore",
                    Imagep = "ic_home.png" ,
                    Titleimage = "Inicio"},
                new MenuTestModel{
                    Description = "loren loorem loren lore loren lorem loren lore loren lorem loren lore loren lorem loren lore",
                    Imagep = "ic_alert.png" ,
                    Titleimage = "Alertas"},
                new MenuTestModel{
                    Description = "loren loorem loren lore loren lorem loren lore loren lorem loren lore loren lorem loren lore",
                    Imagep = "ic_avisos.png" ,
                    Titleimage = "Avisos"},
                new MenuTestModel{
                    Description = "loren loorem loren lore loren lorem loren lore loren lorem loren lore loren lorem loren lore",
                    Imagep = "ic_home_raining_blue.png" ,
                    Titleimage = "Estado del tiempo"},
                new MenuTestModel{
                    Description = "loren loorem loren lore loren lorem loren lore loren lorem loren lore loren lorem loren lore",
                    Imagep = "ic_recommendation.png" ,
                    Titleimage = "Recomendaciones"},
                new MenuTestModel{
                    Description = "loren loorem loren lore loren lorem loren lore loren lorem loren lore loren lorem loren lore",
                    Imagep = "ic_location.png" ,
                    Titleimage = "Albergues"},
                new MenuTestModel{
                    Description = "loren loorem loren lore loren lorem loren lore loren lorem loren lore loren lorem loren lore",
                    Imagep = "ic_events.png" ,
                    Titleimage = "Eventos"},
                new MenuTestModel{
                    Description = "loren loorem loren lore loren lorem loren lore loren lorem loren lore loren lorem loren lore",
                    Imagep = "ic_map_trayectoria.png" ,
                    Titleimage = "Mapa meteorológico"},
                new MenuTestModel{
                    Description = "loren lorem loren lore loren lorem loren lore loren lorem loren lore loren lorem loren lore loren lorem loren lore loren lorem loren lore loren lorem loren lore loren lorem loren lore",
                    Imagep = "ic_observatory.png" ,
                    Titleimage = "Info-Clima RD"},
                new MenuTestModel{
                    Description = "loren lorem loren lore loren lorem loren lore loren lorem loren lore loren lorem loren lore loren lorem loren lore loren lorem loren lore loren lorem loren lore loren lorem loren lore",
                    Imagep = "ic_report.png" ,
                    Titleimage = "Reporte ciudadano"},
                new MenuTestModel{
                    Description = "loren lorem loren lore loren lorem loren lore loren lorem loren lore loren lorem loren lore loren lorem loren lore loren lorem loren lore loren lorem loren lore loren lorem loren lore",
                    Imagep = "ic_tips_information.png" ,
                    Titleimage = "Tips Informativos"},
                new MenuTestModel{
                    Description = "loren loorem loren lore loren lorem loren lore loren lorem loren lore loren lorem loren lore",
                    Imagep = "ic_acerca.png" ,
                    Titleimage = "Acerca de AlertaMIRATIX"}
                };
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Requests /users from MiratixApiClient and parses the response body as a JSON array of
        /// UserModel.
        /// </summary>
        async void SetDataUser()
        {
            var response = await miratixApiClient.Get("/users");
            var users = JsonConvert.DeserializeObject<List<UserModel>>(response);

        }

    }
}

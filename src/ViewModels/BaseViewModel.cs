using ZenlaDor.Services;
using FreshMvvm;
using System;
using Xamarin.Forms;

namespace ZenlaDor.ViewModels
{
    /// <summary>
    /// Base for page models: holds the page and the busy, visible and title state, and provides
    /// text shortening for the list UI.
    /// </summary>
    public abstract class BaseViewModel : FreshBasePageModel
    {

        protected Page page;
        bool isbusy;
        string title;
        bool isVisible = true;


        #region Constantes
        private const string MESSAGENULL = "No hay descripcion";
        private const int MAXSIZE = 60;
        private const int MAXTITLE = 30;
        #endregion

        #region Contructores
        public BaseViewModel(Page page)
        {
            this.page = page;
        }
        #endregion

        #region Propiedades encapsuladas
        public bool IsVisible
        {
            set
            {
                isVisible = value;
                RaisePropertyChanged(nameof(IsVisible));
            }
            get => isVisible;
        }
        public bool IsBusy
        {
            set
            {
                isbusy = value;
                RaisePropertyChanged(nameof(IsBusy));
            }
            get => isbusy;
        }
        public string Title
        {
            set
            {
                title = value;
                RaisePropertyChanged(nameof(Title));
            }
            get => title;
        }
        #endregion



        #region Otros
        /// <summary>
        /// Se utiliza para rectificar el mensaje no cuente con exceso de carcateres a la hora de mostrarlo en la UI
        /// </summary>
        public string setLenghtMessage(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                if (text.Length > MAXSIZE)
                {
                    // Line breaks become spaces, so the message shows on one line.
                    return text.Substring(0, MAXSIZE).Trim().Replace("\n", " ").Trim() + " ...";
                }
                return text + " ...";
            }
            return MESSAGENULL;
        }

        /// <summary>
        /// Se utiliza para rectificar el titulo no cuente con exceso de carcateres a la hora de mostrarlo en la UI
        /// </summary>
        public string setLenghtTitle(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                if (text.Length > MAXTITLE)
                {
                    return text.Substring(0, MAXTITLE) + " ...";
                }
                return text;
            }
            return MESSAGENULL;
        }
        #endregion

    }
}

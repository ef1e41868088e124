/*
 * Backs an alert and event filter page with a two-segment selector and three selection indexes for
 * province, alert level and event type. Changing the segment sets the page title and resets all
 * three indexes to -1. The constructor picks the starting segment from the title it receives, so
 * the indexes always start at -1.
 */
using ZenlaDor.Services;
using FreshMvvm;
using System;
using System.Linq;
using Xamarin.Forms;

namespace ZenlaDor.ViewModels
{
    class AlertEventFilterPageViewModel:BaseViewModel
    {
        /// <summary>
        /// This enum is use for manager action for segment control.
        /// </summary>
        private enum SegmentPage
        {
            Event = 0,
            Alert =1
        }

        #region Properties
        private int selectedindexProvincia;
        public int SelectedindexProvincia
        {
            get { return selectedindexProvincia; }
            set
            {
                selectedindexProvincia = value;
                RaisePropertyChanged("SelectedindexProvincia");
            }
        }


        private int selectedindexNivelAlerta;
        public int SelectedindexNivelAlerta
        {
            get { return selectedindexNivelAlerta; }
            set
            {
                selectedindexNivelAlerta = value;
                RaisePropertyChanged("SelectedindexNivelAlerta");
            }
        }


        private int selectedindexTipoEvento;
        public int SelectedindexTipoEvento
        {
            get { return selectedindexTipoEvento; }
            set
            {
                selectedindexTipoEvento = value;
                RaisePropertyChanged("SelectedindexTipoEvento");
            }
        }

        private int segmenTake;
        public int SegmenTake
        {
            get { return segmenTake; }
            set
            {
                segmenTake = value;

                RaisePropertyChanged("SegmenTake");
                // Segment 1 (Alert) sets the title "Filtro Eventos"; any other value, 0 included,
                // sets "Filtro Alertas". Both branches clear the selections.
                if (segmenTake==(int)SegmentPage.Alert)
                {
                    Title = "Filtro Eventos";
                    RefreshForm();
                }
                else
                {
                    Title = "Filtro Alertas";
                    RefreshForm();
                }

            }
        }

        #endregion Properties

        #region Command
        /// <summary>
        /// Clean the selector
        /// </summary>
        private void RefreshForm()
        {
            // Resets all three indexes to -1, meaning none is selected.
            SelectedindexProvincia = -1;
            SelectedindexNivelAlerta = -1;
            SelectedindexTipoEvento = -1;
        }

        #endregion Command

        public AlertEventFilterPageViewModel(Page page,string titlePage) : base(page)
        {
            // "Evento" also matches "Eventos", so "Filtro Eventos" selects segment 1 and "Filtro
            // Alertas" selects 0. A null title throws here.
            if (titlePage.Contains("Eventos") || titlePage.Contains("Evento"))
            {
                 SegmenTake=(int)SegmentPage.Alert;

            }
            else
            {
                SegmenTake = (int)SegmentPage.Event;
            }

        }
    }
}

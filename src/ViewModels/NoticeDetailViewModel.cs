/*
 * Loads one notice by id for a detail view. The constructor starts LoandNoticeById, which requests
 * /avisos/{id}, reads title, content, image and institution from the returned JSON object and sets
 * the four bound properties. The image path is prefixed with AppCommonData.UrlMiratixApi to form
 * SourceImageNotice. On any failure a message dialog is shown. Properties set before the failure
 * keep their values, and the rest stay null.
 */
using ZenlaDor.Models;
using ZenlaDor.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using Xamarin.Forms;

namespace ZenlaDor.ViewModels
{
    public class NoticeDetailViewModel : BaseViewModel
    {
        MiratixApiClient miratixApiClient;
        DialogService dialogService;

        string sourceImageNotice;
        /// <summary>
        /// These public fields back the properties below. Assigning a field directly skips
        /// RaisePropertyChanged, so bound views will not update.
        /// </summary>
        public string institution;
        public string titleNotice;
        public string description;
        public NoticeDetailViewModel(Page page, int Noticeid) : base(page)
        {
            miratixApiClient = new MiratixApiClient();
            dialogService = new DialogService();
            try
            {
                // The call is async void, so it returns at its first await. This try only sees
                // exceptions thrown before that point, and later failures are handled inside the
                // method.
                LoandNoticeById(Noticeid);
            }
            catch (Exception)
            {

            }

        }


        async void LoandNoticeById(int noticeid)
        {
            try
            {
                var response = await miratixApiClient.Get("/avisos/" + noticeid);
              
                // The cast throws if the body is a JSON array or another token type. Value<string>
                // returns null for a missing key.
                var notice = (JObject)JsonConvert.DeserializeObject(response);

                TitleNotice = notice.Value<string>("title");
                Description= notice.Value<string>("content");

                // No separator is added between the two parts. With a missing image key, the null
                // concatenates as empty and the result is the base value alone.
                SourceImageNotice = AppCommonData.UrlMiratixApi + notice.Value<string>("image");
                Institution = notice.Value<string>("institution");
            }
            catch (Exception e)
            {
                await dialogService.ShowMessage("Mensaje", "Inconveniente al conectarse al servidor");
            }
        }



        public string SourceImageNotice
        {
            get
            {
                return sourceImageNotice;
            }

            set
            {
                this.sourceImageNotice = value;
                RaisePropertyChanged("SourceImageNotice");
            }
        }
      

        public string Institution
        {
            get
            {
                return institution;
            }

            set
            {
                this.institution = value;
                RaisePropertyChanged("Institution");
            }
        }

        public string TitleNotice
        {
            get
            {
                return titleNotice;
            }

            set
            {
                this.titleNotice = value;
                RaisePropertyChanged("TitleNotice");
            }
        }

        public string Description
        {
            get
            {
                return description;
            }

            set
            {
                this.description = value;
                RaisePropertyChanged("Description");
            }
        }
    }
}

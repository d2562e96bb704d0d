// Stand-in for Xamarin.Forms.Platform.Android.FormsApplicationActivity: the activity that shows a
// Xamarin.Forms Application, here through the console renderer (Stubs.Host). Like the Android
// one, it sends the app OnStart on the first start, OnResume on later ones and OnSleep on stop.
using Stubs;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsApplicationActivity : global::Android.App.Activity
    {
        private Application _application;
        private bool _startedBefore;

        /// <summary>
        /// Makes <paramref name="application"/> the content of this activity.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            _application = application ?? throw new System.ArgumentNullException(nameof(application));
            Window.SetContent();
            Host.Load(application, this);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (_application == null)
            {
                return;
            }
            if (_startedBefore)
            {
                _application.SendResume();
            }
            else
            {
                _startedBefore = true;
                _application.SendStart();
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
            _application?.SendSleep();
        }
    }
}

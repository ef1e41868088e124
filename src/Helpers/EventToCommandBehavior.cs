/*
 * Bridges a view event to an ICommand. OnAttachedTo hooks the named event through reflection and
 * OnDetachingFrom unhooks it. Meanwhile the behavior copies the view's BindingContext and follows
 * its changes, so bindings on Command and CommandParameter resolve against the view's own view
 * model. Each time the event fires, OnEvent picks the parameter and runs the command only if
 * CanExecute agrees. EventName must be set before the behavior is attached, because it is read
 * only at attach time.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZenlaDor.Helpers
{
    /// <summary>
    /// Runs Command when the named event of the view fires. With EventArgsConverter set, the
    /// converted event args are the command parameter; otherwise CommandParameter is.
    /// </summary>
    public class EventToCommandBehavior : Behavior<View>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), null);
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior), null);
        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior), null);
        public static readonly BindableProperty EventArgsConverterProperty =
            BindableProperty.Create(nameof(EventArgsConverter), typeof(IValueConverter), typeof(EventToCommandBehavior), null);

        View associatedObject;
        EventInfo eventInfo;
        Delegate eventHandler;

        public string EventName
        {
            get { return (string)GetValue(EventNameProperty); }
            set { SetValue(EventNameProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public IValueConverter EventArgsConverter
        {
            get { return (IValueConverter)GetValue(EventArgsConverterProperty); }
            set { SetValue(EventArgsConverterProperty, value); }
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            associatedObject = bindable;
            // The behavior binds to the same view model as the view it is attached to.
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnBindingContextChanged;

            // EventName must name a public event of the view's runtime type; it is looked up once
            // here, so changing it later has no effect.
            eventInfo = bindable.GetType().GetRuntimeEvent(EventName);
            // OnEvent takes two object parameters, so CreateDelegate can bind it to handler types
            // such as EventHandler<TextChangedEventArgs>, whose argument types are reference
            // types, through parameter contravariance.
            var method = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
            eventHandler = method.CreateDelegate(eventInfo.EventHandlerType, this);
            // The delegate instance is kept in eventHandler so OnDetachingFrom can remove exactly
            // the handler added here.
            eventInfo.AddEventHandler(bindable, eventHandler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            // Removing the handler stops the view's event from reaching this behavior after it is
            // detached.
            eventInfo?.RemoveEventHandler(bindable, eventHandler);
            bindable.BindingContextChanged -= OnBindingContextChanged;
            associatedObject = null;
            base.OnDetachingFrom(bindable);
        }

        /// <summary>
        /// Keeps the behavior's bindings pointing at the view's current view model when the view
        /// gets a new one.
        /// </summary>
        void OnBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = associatedObject.BindingContext;
        }

        void OnEvent(object sender, object eventArgs)
        {
            // With no command bound, the event is ignored.
            if (Command == null)
            {
                return;
            }

            // When a converter is set, it receives the raw event args and its result replaces
            // CommandParameter; the converter gets typeof(object) as target type and null for
            // parameter and culture.
            object parameter = EventArgsConverter != null
                ? EventArgsConverter.Convert(eventArgs, typeof(object), null, null)
                : CommandParameter;

            // If CanExecute returns false for this parameter, the event is dropped silently.
            if (Command.CanExecute(parameter))
            {
                Command.Execute(parameter);
            }
        }
    }
}

/*
 * Delays pushing a target property's value into its binding source until the value has stopped
 * changing for a given interval, or until Return is pressed. SetBinding makes the binding two-way
 * with explicit updates and attaches an instance that watches the property. Each change restarts a
 * DispatcherTimer, and either the tick or the Return key calls UpdateSource once.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace Sytanex.TORTEDOR.Desktop.CustomBindings
{
    //--------------------------------------------------
    public class DelayBinding
    {
        //--------------------------------------------------
        private readonly BindingExpressionBase _bindingExpression;

        //--------------------------------------------------
        private readonly DispatcherTimer _timer;
        //--------------------------------------------------

        //--------------------------------------------------
        protected DelayBinding(BindingExpressionBase bindingExpression, DependencyObject bindingTarget, DependencyProperty bindingTargetProperty, TimeSpan delay)
        {
            _bindingExpression = bindingExpression;

            var dpd = DependencyPropertyDescriptor.FromProperty(bindingTargetProperty, bindingTarget.GetType());

            // SetBinding does not store the instance; it stays reachable through this handler and
            // through the KeyUp handler registered on the target.
            dpd.AddValueChanged(bindingTarget, BindingTargetValueChanged);

            var element = bindingTarget as FrameworkElement;

            if (element != null)
            {
                element.KeyUp += OnKeyUp;
            }

            _timer = new DispatcherTimer();
            _timer.Tick += HandleTimerTick;
            _timer.Interval = delay;
        }

        //--------------------------------------------------
        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            // Return pushes the value at once and stops the timer, so the pending tick does not
            // update the source a second time.
            if (e.Key != Key.Return) return;

            _timer.Stop();

            _bindingExpression.UpdateSource();
        }

        //--------------------------------------------------
        private void BindingTargetValueChanged(object sender, EventArgs e)
        {
            // Stop and then Start restarts the countdown. With a 500 ms delay and changes 200 ms
            // apart, the source is updated once, 500 ms after the last change.
            _timer.Stop();
            _timer.Start();
        }

        //--------------------------------------------------
        private void HandleTimerTick(object sender, EventArgs e)
        {
            // The timer acts as one-shot: it is stopped on each tick and started again only by the
            // next change.
            _timer.Stop();

            _bindingExpression.UpdateSource();
        }

        //--------------------------------------------------
        public static object SetBinding(DependencyObject bindingTarget, DependencyProperty bindingTargetProperty, TimeSpan delay, Binding binding)
        {
            binding.Mode = BindingMode.TwoWay;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.Explicit;

            var bindingExpression = BindingOperations.SetBinding(bindingTarget, bindingTargetProperty, binding);

            new DelayBinding(bindingExpression, bindingTarget, bindingTargetProperty, delay);

            // Returns the target property's value as it stands once the binding is attached.
            return bindingTarget.GetValue(bindingTargetProperty);
        }
        //--------------------------------------------------
    }
}

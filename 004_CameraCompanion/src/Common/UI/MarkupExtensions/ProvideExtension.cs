/*
 * Lets XAML get an object by type from ServiceResolver when the markup is evaluated at run time.
 * It yields null in the designer, or when no value-target service is given.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using Common.DependencyInjection;

namespace CameraCompanion.Common.UI.MarkupExtensions
{
    internal class ProvideExtension : MarkupExtension
    {
        private readonly Type type;

        public ProvideExtension(Type type)
        {
            this.type = type;
        }

        public override object? ProvideValue(IServiceProvider serviceProvider)
        {
            if (!(serviceProvider is IProvideValueTarget provideValue))
            {
                return null;
            }

            // Inside a template the target is WPF's shared property holder, so returning the
            // extension itself leaves resolution to each element the template creates.
            if (provideValue.TargetObject.GetType().FullName == "System.Windows.SharedDp")
            {
                return this;
            }

            if (provideValue.TargetObject is DependencyObject dependencyObject &&
                DesignerProperties.GetIsInDesignMode(dependencyObject))
            {
                return null;
            }

            return ServiceResolver.Resolve(type);
        }
    }
}

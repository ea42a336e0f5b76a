// Stand-in for the maker's Axis.UI MVVM library: validation rules registered per property; the
// view reads the first failing rule's message through IDataErrorInfo.
namespace Axis.UI.Mvvm
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Linq.Expressions;
    using Axis.UI.Mvvm.Validation;

    public abstract partial class ViewModelBase : IDataErrorInfo
    {
        private readonly List<Validator> validators = new List<Validator>();

        string IDataErrorInfo.Error => validators.Select(v => v.Error()).FirstOrDefault(e => e != null) ?? string.Empty;

        string IDataErrorInfo.this[string columnName] =>
            validators.Where(v => v.Property == columnName).Select(v => v.Error()).FirstOrDefault(e => e != null) ?? string.Empty;

        protected void RegisterValidators<T>(Expression<Func<T>> property, params IValidationRule[] validationRules)
        {
            RegisterValidators(property, () => true, validationRules);
        }

        /// <summary>
        /// The rules apply only while canValidate returns true.
        /// </summary>
        protected void RegisterValidators<T>(Expression<Func<T>> property, Func<bool> canValidate, params IValidationRule[] validationRules)
        {
            var name = PropertyName(property);
            var read = property.Compile();
            validators.AddRange(validationRules.Select(rule => new Validator(name, () => read(), canValidate, rule)));
        }

        /// <summary>
        /// True when every registered rule passes.
        /// </summary>
        protected bool Validate()
        {
            return validators.All(v => v.Error() == null);
        }

        protected bool IsValid<T>(Expression<Func<T>> property)
        {
            var name = PropertyName(property);
            return validators.Where(v => v.Property == name).All(v => v.Error() == null);
        }

        private sealed class Validator
        {
            private readonly Func<object> read;
            private readonly Func<bool> canValidate;
            private readonly IValidationRule rule;

            public Validator(string property, Func<object> read, Func<bool> canValidate, IValidationRule rule)
            {
                Property = property;
                this.read = read;
                this.canValidate = canValidate;
                this.rule = rule;
            }

            public string Property { get; }

            public string Error()
            {
                return canValidate() && !rule.Validate(read()) ? rule.ErrorMessage ?? string.Empty : null;
            }
        }
    }
}

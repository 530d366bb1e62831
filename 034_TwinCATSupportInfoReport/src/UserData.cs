/*
 * Holds nine string values describing a user and announces each real change to listeners. Every
 * setter stores a new value only when it differs from the current one, then calls a matching
 * virtual On...Changed method. That method first raises an internal typed event carrying the new
 * value, then passes the property's name to ModelBase's RaisePropertyChanged. Each change
 * therefore reaches both in-assembly subscribers and property-name listeners.
 */
using System;
using TwinCAT.SupportInfoReport.Definition;
using TwinCAT.Measurement.ControlBaseModels;

namespace TwinCAT.SupportInfoReport
{
    public class UserData : ModelBase
    {
		private string _name;
		
		
		
		public string Name
		{
			get { return _name; }
			set {
				// String != compares contents, so assigning an equal string, or null over null,
				// raises nothing; null and an empty string count as different, so that switch does
				// notify.
				if( _name != value ) {
					_name = value;
					// The field is written before notifying, so handlers that read Name already
					// see the new value.
					OnNameChanged();
				}
			}
		}
		/// <summary>
		/// Internal, so only this assembly can subscribe; handlers receive the new value in the
		/// event args without reading it back.
		/// </summary>
		internal event EventHandler<ValueEventArgs<string>> NameChanged;
		/// <summary>
		/// Virtual so a subclass can extend it; an override that skips the base call drops both the
		/// typed event and the property-name notification.
		/// </summary>
		protected internal virtual void OnNameChanged()
		{
			// With no subscribers the event is null, so the typed event is skipped but
			// RaisePropertyChanged below still runs.
			if( NameChanged != null )
				NameChanged(this, new ValueEventArgs<string>(Name));
			// Runs after the typed event, so internal subscribers hear of the change before
			// ModelBase's property-change notification goes out.
			base.RaisePropertyChanged("Name");
		}
		private string _lastname;
		
		
		
		public string Lastname
		{
			get { return _lastname; }
			set {
				if( _lastname != value ) {
					_lastname = value;
					OnLastnameChanged();
				}
			}
		}
		internal event EventHandler<ValueEventArgs<string>> LastnameChanged;
		protected internal virtual void OnLastnameChanged()
		{
			if( LastnameChanged != null )
				LastnameChanged(this, new ValueEventArgs<string>(Lastname));
			base.RaisePropertyChanged("Lastname");
		}
		private string _company;
		
		
		
		public string Company
		{
			get { return _company; }
			set {
				if( _company != value ) {
					_company = value;
					// Company and every property below follow the same compare, store, then notify
					// pattern as Name.
					OnCompanyChanged();
				}
			}
		}
		internal event EventHandler<ValueEventArgs<string>> CompanyChanged;
		protected internal virtual void OnCompanyChanged()
		{
			if( CompanyChanged != null )
				CompanyChanged(this, new ValueEventArgs<string>(Company));
			base.RaisePropertyChanged("Company");
		}
		private string _country;
		
		
		
		public string Country
		{
			get { return _country; }
			set {
				if( _country != value ) {
					_country = value;
					OnCountryChanged();
				}
			}
		}
		internal event EventHandler<ValueEventArgs<string>> CountryChanged;
		protected internal virtual void OnCountryChanged()
		{
			if( CountryChanged != null )
				CountryChanged(this, new ValueEventArgs<string>(Country));
			base.RaisePropertyChanged("Country");
		}
		private string _city;
		
		
		
		public string City
		{
			get { return _city; }
			set {
				if( _city != value ) {
					_city = value;
					OnCityChanged();
				}
			}
		}
		internal event EventHandler<ValueEventArgs<string>> CityChanged;
		protected internal virtual void OnCityChanged()
		{
			if( CityChanged != null )
				CityChanged(this, new ValueEventArgs<string>(City));
			base.RaisePropertyChanged("City");
		}
		private string _street;
		
		
		
		public string Street
		{
			get { return _street; }
			set {
				if( _street != value ) {
					_street = value;
					OnStreetChanged();
				}
			}
		}
		internal event EventHandler<ValueEventArgs<string>> StreetChanged;
		protected internal virtual void OnStreetChanged()
		{
			if( StreetChanged != null )
				StreetChanged(this, new ValueEventArgs<string>(Street));
			base.RaisePropertyChanged("Street");
		}
		private string _phone;
		
		
		
		public string Phone
		{
			get { return _phone; }
			set {
				if( _phone != value ) {
					_phone = value;
					OnPhoneChanged();
				}
			}
		}
		internal event EventHandler<ValueEventArgs<string>> PhoneChanged;
		protected internal virtual void OnPhoneChanged()
		{
			if( PhoneChanged != null )
				PhoneChanged(this, new ValueEventArgs<string>(Phone));
			base.RaisePropertyChanged("Phone");
		}
		private string _mail;
		
		
		
		public string Mail
		{
			get { return _mail; }
			set {
				if( _mail != value ) {
					_mail = value;
					OnMailChanged();
				}
			}
		}
		internal event EventHandler<ValueEventArgs<string>> MailChanged;
		protected internal virtual void OnMailChanged()
		{
			if( MailChanged != null )
				MailChanged(this, new ValueEventArgs<string>(Mail));
			base.RaisePropertyChanged("Mail");
		}
		private string _subCountry;
		
		
		
		public string SubCountry
		{
			get { return _subCountry; }
			set {
				if( _subCountry != value ) {
					_subCountry = value;
					OnSubCountryChanged();
				}
			}
		}
		internal event EventHandler<ValueEventArgs<string>> SubCountryChanged;
		protected internal virtual void OnSubCountryChanged()
		{
			if( SubCountryChanged != null )
				SubCountryChanged(this, new ValueEventArgs<string>(SubCountry));
			// The property name is passed as a string literal here and in every notifier above, so
			// renaming a property means updating its string as well.
			base.RaisePropertyChanged("SubCountry");
		}
	}
}

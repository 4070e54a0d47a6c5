namespace PrineZo.UI;

// The kind of text a given input box is supposed to hold.
public enum FieldKind { Text, Digits, Zip, Phone, Email, Apartment }

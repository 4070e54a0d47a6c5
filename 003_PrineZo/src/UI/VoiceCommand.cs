namespace PrineZo.UI;

// One short spoken phrase = one action in the app.
public enum VoiceCommand { None, Next, Back, Save, Confirm, Cancel, Clear, Stop }

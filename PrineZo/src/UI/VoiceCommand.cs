namespace PrineZo.UI;

// One short spoken phrase = one action in the app. Words that are no command are a Field's
// text, so Field is None under the name the hands-free session reads.
public enum VoiceCommand { None, Field = None, Next, Back, Save, Confirm, Cancel, Clear, Stop }

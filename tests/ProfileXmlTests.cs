using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using DalvoVio;
using Talraria3;
using Talraria3.XMLSaver;
using Xunit;

namespace Talraria3.Tests
{
    public class ProfileXmlTests
    {
        static string NewFile(string content)
        {
            // Each file gets a folder of its own, so tests share no cached document.
            string path = Path.Combine(HandsetJobTests.NewFolder(), "UserProfiles.aml2");
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>Reads the profiles back from the file, not from the document in memory.</summary>
        static Dictionary<string, TalraRiaProfile> Reload(string path)
        {
            Dictionary<string, TalraRiaProfile> profiles = new Dictionary<string, TalraRiaProfile>();
            // Closes the cached access so the next GetXAccess reads the file again.
            XAccessManager.Instence.CloseXAccess(XAccessManager.GetXAccess(path), false);
            Assert.True(new XTalraRiaProfile(XAccessManager.GetXAccess(path)).readProfiles(profiles));
            return profiles;
        }

        [Fact]
        public void ProfileWithEachActionTypeSurvivesSaveAndReload()
        {
            string path = NewFile("<TalraRiaProfiles />");
            TalraRiaProfile profile = new TalraRiaProfile("Editor", "gedit");
            profile.RotorSensiblity = 3;
            TalraRiaKeyBoardAction keys = new TalraRiaKeyBoardAction("Copy then down");
            keys.lstEvent.Add(new KeysSequence(new List<Keys> { Keys.Control | Keys.C }));
            keys.lstEvent.Add(new KeysSequence(new List<Keys> { Keys.Down }));
            keys.lstEvent[1].PressKeysDuring = 120;
            TalraRiaActionList list = new TalraRiaActionList(keys);
            list.talraRiaKey = new TalraRiaKeyPress(TalraRiaKey.M_LEFT | TalraRiaKey.A1);
            TalraRiaPauseAction pause = new TalraRiaPauseAction("Wait");
            pause.Timeout = TimeSpan.FromMilliseconds(250);
            list.Add(pause);
            TalraRiaMouseAction mouse = new TalraRiaMouseAction("Menu");
            mouse.X = 40; mouse.Y = 70; mouse.MouseButton = Talraria3.MouseButtons.DoubleRight;
            list.Add(mouse);
            profile.Add(list.talraRiaKey, list);
            TalraRiaActionList longPress = new TalraRiaActionList(new TalraRiaPauseAction("Long"));
            // A long press of A1 is a different key from a short A1 (see the last two checks).
            longPress.talraRiaKey = new TalraRiaKeyPress(TalraRiaKey.A1, TalraRiaKeyPress.BeginLongPressAt);
            profile.Add(longPress.talraRiaKey, longPress);

            XTalraRiaProfile xProfile = new XTalraRiaProfile(XAccessManager.GetXAccess(path));
            // A fresh file has no default profile and gives an empty string.
            Assert.Equal(string.Empty, xProfile.GetDefalutProfile());
            Assert.True(xProfile.Add(profile, false));
            // Adding a profile that is already present fails.
            Assert.False(xProfile.Add(profile, false));
            xProfile.SetDefalutProfile(profile, true);

            // Profiles are keyed by process name.
            TalraRiaProfile read = Reload(path)["gedit"];
            // The default is stored by process name, not by display name.
            Assert.Equal("gedit", new XTalraRiaProfile(XAccessManager.GetXAccess(path)).GetDefalutProfile());
            Assert.Equal("Editor", read.Name);
            Assert.Equal(3, read.RotorSensiblity);
            Assert.Equal(2, read.Count);
            // A new key built from the same flags finds the list, so lookup goes by key value.
            TalraRiaActionList readList = read[new TalraRiaKeyPress(TalraRiaKey.A1 | TalraRiaKey.M_LEFT)];
            // A list takes the name of its first action.
            Assert.Equal("Copy then down", readList.Name);
            Assert.Equal(3, readList.Count);
            TalraRiaKeyBoardAction readKeys = Assert.IsType<TalraRiaKeyBoardAction>(readList[0]);
            Assert.Equal(Keys.Control | Keys.C, readKeys.lstEvent[0].lstKeys[0]);
            Assert.Equal(Keys.Down, readKeys.lstEvent[1].lstKeys[0]);
            Assert.Equal(120, readKeys.lstEvent[1].PressKeysDuring);
            Assert.Equal(TimeSpan.FromMilliseconds(250), Assert.IsType<TalraRiaPauseAction>(readList[1]).Timeout);
            TalraRiaMouseAction readMouse = Assert.IsType<TalraRiaMouseAction>(readList[2]);
            Assert.Equal(new[] { 40, 70 }, new[] { readMouse.X, readMouse.Y });
            Assert.Equal(Talraria3.MouseButtons.DoubleRight, readMouse.MouseButton);
            Assert.True(read.ContainsKey(longPress.talraRiaKey));
            Assert.False(read.ContainsKey(new TalraRiaKeyPress(TalraRiaKey.A1)));
        }

        [Fact]
        public void RemovingListsAndProfilesIsSaved()
        {
            string path = NewFile("<TalraRiaProfiles />");
            XAccess xAccess = XAccessManager.GetXAccess(path);
            TalraRiaProfile profile = new TalraRiaProfile("P", "p");
            XTalraRiaProfile xProfile = new XTalraRiaProfile(xAccess);
            xProfile.Add(profile, true);
            XTalraRiaActionList xList = new XTalraRiaActionList(xAccess);
            TalraRiaActionList first = new TalraRiaActionList(new TalraRiaPauseAction("1"));
            first.talraRiaKey = new TalraRiaKeyPress(TalraRiaKey.B1);
            TalraRiaActionList second = new TalraRiaActionList(new TalraRiaPauseAction("2"));
            second.talraRiaKey = new TalraRiaKeyPress(TalraRiaKey.B2);
            Assert.True(xList.Add(profile, first, false));
            // Only this call saves, and it writes both lists.
            Assert.True(xList.Add(profile, second, true));
            Assert.True(xList.Remove(profile, first, true));
            // Removing a list that is no longer there returns false.
            Assert.False(xList.Remove(profile, first, true));
            Assert.Equal("2", Assert.Single(Reload(path)["p"].Values).Name);

            // Reload closed the earlier access, so a new one is taken.
            xAccess = XAccessManager.GetXAccess(path);
            Assert.True(new XTalraRiaProfile(xAccess).Remove(profile, true));
            Assert.Empty(Reload(path));
            // A list cannot be added to a profile that was removed.
            Assert.False(new XTalraRiaActionList(xAccess).Add(profile, first, true));
        }

        [Fact]
        public void OlderLayoutActionsBecomeActionLists()
        {
            // In the older layout each Action carries its own key number. Here 1, 2 and 4 become
            // A1, A2 and A3.
            XAccess xAccess = XAccessManager.GetXAccess(NewFile(
                "<TalraRiaProfiles><Profile Name='Old' ProcessName='old' RotorSensiblity='2'>" +
                "<Action Type='KeyBoard'><Name>Copy paste</Name><KeyPress>1</KeyPress><IsLongPress>False</IsLongPress>" +
                "<lstEvent><KeysSequence><PressKeysDuring>50</PressKeysDuring><Keys>Ctrl+C</Keys></KeysSequence>" +
                "<KeysSequence><PressKeysDuring>80</PressKeysDuring><Keys>Ctrl+V</Keys></KeysSequence></lstEvent><sequenceTime>100</sequenceTime></Action>" +
                "<Action Type='Mouse'><Name>Click</Name><KeyPress>2</KeyPress><IsLongPress>True</IsLongPress>" +
                "<Point><X>5</X><Y>6</Y></Point><MouseButtons>right</MouseButtons></Action>" +
                "<Action Type='Pause'><Name>Bad</Name><KeyPress>4</KeyPress><IsLongPress>False</IsLongPress><Timeout>-1</Timeout></Action>" +
                "<Action Type='Pause'><Name>No key</Name><KeyPress>x</KeyPress><IsLongPress>False</IsLongPress><Timeout>1</Timeout></Action>" +
                "</Profile></TalraRiaProfiles>"));
            Dictionary<string, TalraRiaProfile> profiles = new Dictionary<string, TalraRiaProfile>();
            Assert.True(new XTalraRiaProfile(xAccess).readProfiles(profiles));
            TalraRiaProfile old = profiles["old"];
            // "No key" has an unreadable key number and gives no list, leaving A1, long A2 and A3.
            Assert.Equal(3, old.Count);

            TalraRiaActionList keys = old[new TalraRiaKeyPress(TalraRiaKey.A1)];
            Assert.Equal(2, keys.Count);
            // An older keyboard action becomes one action per key sequence. The list is named
            // after all of them, joined by ", ".
            Assert.Equal("Ctrl+C, Ctrl+V", keys.Name);
            Assert.Equal(80, Assert.IsType<TalraRiaKeyBoardAction>(keys[1]).lstEvent[0].PressKeysDuring);

            TalraRiaKeyPress longB = new TalraRiaKeyPress(TalraRiaKey.A2);
            longB.IsLongPress = true;
            TalraRiaMouseAction click = Assert.IsType<TalraRiaMouseAction>(Assert.Single(old[longB]));
            Assert.Equal("Click", click.Name);
            Assert.Equal(Talraria3.MouseButtons.Right, click.MouseButton);

            // The pause with timeout -1 is dropped, but its key keeps an empty list.
            Assert.Empty(old[new TalraRiaKeyPress(TalraRiaKey.A3)]);
        }

        [Fact]
        public void ProfileItemsOfTheListsLeadToTheirProfile()
        {
            TalraRiaProfile profile = new TalraRiaProfile("Editor", "gedit");
            Dictionary<string, TalraRiaProfile> profiles = new Dictionary<string, TalraRiaProfile> { { "gedit", profile } };
            Assert.Same(profile, Commun.getProfileFromListBoxItem(profile.ToDisplayProfile(), profiles));
            Assert.Same(profile, Commun.getProfileFromListBoxItem(profile, profiles));
            // A display item whose process name is not in the dictionary gives null. A plain
            // string gives null too.
            Assert.Null(Commun.getProfileFromListBoxItem(new TalraRiaProfile("Other", "other").ToDisplayProfile(), profiles));
            Assert.Null(Commun.getProfileFromListBoxItem("gedit", profiles));
            // Display items compare by process name only, so a renamed profile still matches.
            Assert.Equal(profile.ToDisplayProfile(), new TalraRiaProfile("Renamed", "gedit").ToDisplayProfile());
        }
    }
}

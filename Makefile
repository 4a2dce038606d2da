MCS = mcs -sdk:4.8 -r:System.Windows.Forms,System.Drawing,System.Web.Extensions

PvzPrint.exe: src/*.cs
	$(MCS) -t:winexe -out:$@ $^

test: src/*.cs tests/*.cs
	$(MCS) -main:PvzPrint.Tests -out:tests.exe $^
	XDG_CONFIG_HOME=$$(mktemp -d) xvfb-run -a mono tests.exe

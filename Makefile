# Builds Smart Mahjongg, its Pocket PC stand-ins and its tests with Mono.
all: bin/SmartMahjongg.exe bin/CoreDll.DLL tests/bin/SmartMahjongg.Tests.dll

bin/Microsoft.WindowsCE.Forms.dll: stubs/Microsoft.WindowsCE.Forms/InputPanel.cs
	mkdir -p bin
	mcs -target:library -out:$@ $<

bin/CoreDll.DLL: stubs/CoreDll/coredll.c
	mkdir -p bin
	gcc -shared -fPIC -o $@ $<

bin/SmartMahjongg.exe: bin/Microsoft.WindowsCE.Forms.dll $(wildcard src/*)
	xbuild /nologo /verbosity:minimal src/SmartMahjongg.csproj

tests/bin/SmartMahjongg.Tests.dll: bin/SmartMahjongg.exe $(wildcard tests/*.cs tests/*.csproj)
	xbuild /nologo /verbosity:minimal tests/SmartMahjongg.Tests.csproj

test: all
	cd tests/bin && xvfb-run -a nunit-console -noshadow -nologo SmartMahjongg.Tests.dll

run: all
	mono bin/SmartMahjongg.exe

clean:
	rm -rf bin obj tests/bin tests/obj

.PHONY: all test run clean
